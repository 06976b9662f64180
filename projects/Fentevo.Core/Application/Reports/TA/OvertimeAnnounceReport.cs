/*
 * Builds a spreadsheet report of announced overtime records for one manager, saves it in the
 * requested format and returns the generated file name, or null when anything before the save
 * throws. GenerateReport first writes the page header and footer. CreateColumnHeaders then writes
 * ten column titles on the current row and advances the shared row counter. Each filtered record
 * then fills the next row in the same ten-column order. For PDF output the sheet is switched to
 * landscape with wrapped cells, rows are styled, and column widths are set from fixed fractions so
 * the table spans one page across.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;

namespace Fentevo.Application.Reports.TA
{
    public class OvertimeAnnounceReport : ReportBase
    {
        private const string reportName = "OvertimeAnnounceReport";
        private string reportHeaderTitle;
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Next worksheet row to write. CreateColumnHeaders and GenerateReport share it, so the
        /// titles must be written first, and data rows follow directly below them.
        /// </summary>
        private int currentWsRow = 0;
        /// <summary>
        /// Fractions of the printable width for the ten columns, in column order. They add up to
        /// 1.0, so in PDF mode the table spans exactly the space between the margins. Adding or
        /// removing a column needs a matching entry here.
        /// </summary>
        private double[] columnPercentage = new double[] { 0.11, 0.11, 0.065, 0.065, 0.065, 0.065, 0.12, 0.15, 0.14, 0.11 };
        private double maxTableWidth = 170;
        /// <summary>
        /// Set only in GenerateReport, and only for PDF output. CreateColumnHeaders reads it too,
        /// so it has to be set before the titles are written.
        /// </summary>
        private bool isPDF = false;

        public OvertimeAnnounceReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        public string GenerateReport(int managerId, string FilterUser, DateTime? FilterDateRequested, DateTime? FilterDateFrom, DateTime? FilterDateTo, int? FilterTimeFrom, int? FilterTimeTo,
            int? FilterDuration, string FilterType, string FilterRequestedComment, string FilterProcessedComment, string FilterNotes, string FilterRecipients, string FilterPUser, List<AnnounceStatus> FilterActions,
            Fentevo.FentevoLib.Definitions.FileFormat OutputFormat)
        {
            Log(Message.SERVER_OK, reportName, "Generate start");

            string outputFile = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("am_report_of_announced_overtimes", "Report of announced overtimes", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                // PDF-only setup: cells wrap, so long names and comments grow the row instead of
                // spilling into the next column, and the page turns to landscape.
                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    workSheet.DefaultRowHeight = 10;
                    workSheet.Cells.Style.WrapText = true;
                    workSheet.PrintOptions.Portrait = false;
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Subject] = TranslationManager.Translate("am_report_of_announced_overtimes", "Report of announced overtimes", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                CreateHeader();
                CreateFooter();

                CreateColumnHeaders();

                // The read lock is held across the query and the whole row loop, because the loop
                // also looks up a keypad button for each record.
                using (LockManager.Locker.ReadLock())
                {
                    List<OvertimeAnnounce> data = OvertimeAnnouncesRepository.GetPendingOvertimeAnnounces(managerId, null, FilterUser, FilterDateRequested, FilterDateFrom, FilterDateTo, FilterTimeFrom, FilterTimeTo,
                        FilterDuration, FilterType, FilterRequestedComment, FilterProcessedComment, FilterNotes, FilterPUser, FilterRecipients, FilterActions);

                    int c = 0;
                    foreach (OvertimeAnnounce oa in data)
                    {
                        // The column cursor restarts at 0 for each record, and every WriteData
                        // uses c++, so values land in columns 0 to 9 in the order of the comments
                        // below. The status column translates a key built from "am_stat_" plus the
                        // lower-case declared status name, with no fallback text.
                        c = 0;
                        //Kome sam objavio
                        WriteData(oa.Lastname + " " + oa.Firstname, currentWsRow, c++, 0);

                        //Ko je objavio
                        WriteData(oa.RequestedLastname + " " + oa.RequestedFirstname, currentWsRow, c++, 0);

                        //Datum objavljivanja
                        WriteData(oa.RequestedAt.ToShortDateString().Replace(" ", ""), currentWsRow, c++, 0);

                        //Datum za koji važi
                        if (oa.FromTime.ToShortDateString().Equals(oa.ToTime.ToShortDateString()))
                        {
                            // A record that starts and ends on the same date shows one date;
                            // otherwise it shows "from - to". Spaces are stripped from the
                            // culture's short date, so a format with spaces after its separators
                            // prints as one compact token.
                            WriteData(oa.FromTime.ToShortDateString().Replace(" ", ""), currentWsRow, c++, 0);
                        }
                        else 
                        {
                            WriteData(oa.FromTime.ToShortDateString().Replace(" ", "") + " - " + oa.ToTime.ToShortDateString().Replace(" ", ""), currentWsRow, c++, 0);
                        }

                        //Trajanje
                        int hours = oa.Duration / 60;
                        // Duration is taken as minutes and split into hours and a remainder; for
                        // example, 125 gives hours 2 and min 5.
                        int min = oa.Duration % 60;

                        string tmpWorkingTime = hours.ToString() + ":";
                        // Pads one-digit minutes with a leading zero. With min 5, 5/10 is 0, so
                        // 125 prints as "2:05", while 130 prints as "2:10". Hours are neither
                        // padded nor capped, so 1500 prints as "25:00".
                        if ((min / 10) < 1)
                            tmpWorkingTime = tmpWorkingTime + "0";
                        tmpWorkingTime = tmpWorkingTime + min.ToString();
                        WriteData(tmpWorkingTime, currentWsRow, c++, 0);

                        //Za koje vreme
                        WriteData(oa.FromTime.ToShortTimeString() + " - " + oa.ToTime.ToShortTimeString(), currentWsRow, c++, 0);

                        //Vrsta napramka
                        KeypadButton timetable = TimetablesRepository.GetKeypadButtonByKeyCode(oa.KeyCode);
                        // A key code with a matching keypad button prints as the code followed by
                        // the button text; an unmatched code prints alone.
                        if (timetable != null)
                        {
                            WriteData(timetable.KeyCode.ToString() + " " + timetable.ButtonText, currentWsRow, c++, 0);
                        }
                        else
                        {
                            WriteData(oa.KeyCode.ToString(), currentWsRow, c++, 0);
                        }

                        //Komentar za objavu(zadato od strane onog koji je dodao u tabelu)
                        WriteData(oa.RequestedComment, currentWsRow, c++, 0);

                        //Komentar zahteva(zadato od strane odgovorne osobe)
                        WriteData(oa.ProcessedComment, currentWsRow, c++, 0);

                        //Status
                        WriteData(TranslationManager.Translate("am_stat_" + oa.Status.DeclaredName().ToLowerInvariant(), null, reportLang), currentWsRow, c++, 0);

                        // Data rows get the table styling only in PDF mode; other formats keep the
                        // default cell formatting.
                        if (isPDF)
                            SetTableDataStyle(workSheet.Rows[currentWsRow]);

                        currentWsRow++;
                    }

                    if (isPDF)
                    {
                        // Printable width is the page width minus both margins, converted from
                        // inches to centimetres. Each column then gets its fraction of that width,
                        // and the sheet is scaled to fit one page across.
                        maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Centimeter);
                        for (int i = 0; i < columnPercentage.Length; i++)
                        {
                            workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                        }
                        workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                    }

                    // The name joins the year, the unpadded month, the current UTC millisecond
                    // count and the format's enum name as the extension.
                    outputFile = "OvertimeAnnounceReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;


                    // Save errors are logged here and do not reach the outer catch, so execution
                    // continues to the return of outputFile.
                    try
                    {
                        Save(outputFile, OutputFormat);
                        Log(Message.SERVER_OK, reportName, "Generation successfully finished");
                    }
                    catch (Exception ex)
                    {
                        Log(Message.SERVER_ERROR, reportName, "Error saving report: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, for example in the query or while writing cells, is logged
                // and yields null.
                Log(Message.SERVER_ERROR, reportName, ex.Message, ex);
                return null;
            }

            return outputFile;
        }

        private void CreateColumnHeaders()
        {
            // The titles go on whatever row currentWsRow points to, which is 0 on a new instance.
            // The counter is then advanced so the first record lands on the next row.
            int row = currentWsRow;

            // This column order must match the order of the WriteData calls in GenerateReport's
            // row loop. The count of 10 passed to the header styling must also match
            // columnPercentage.
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, 0, 0);
            WriteData(TranslationManager.Translate("am_announced_by", "Announced%20by", reportLang), row, 1, 0);
            WriteData(TranslationManager.Translate("am_permit_date_requested", "Date%20requested", reportLang), row, 2, 0);
            WriteData(TranslationManager.Translate("am_overtime_work_date", "Overtime%20work%20date", reportLang), row, 3, 0);
            WriteData(TranslationManager.Translate("am_overtime_work_duration", "Overtime%20work%20duration", reportLang), row, 4, 0);
            WriteData(TranslationManager.Translate("am_overtime_work_hours", "Overtime%20work%20hours", reportLang), row, 5, 0);
            WriteData(TranslationManager.Translate("am_overtime_type", "Type%20of%20overtime%20work", reportLang), row, 6, 0);
            WriteData(TranslationManager.Translate("am_overtime_comment", "Pinned%20comment", reportLang), row, 7, 0);
            WriteData(TranslationManager.Translate("am_permit_comment", "Comment", reportLang), row, 8, 0);
            WriteData(TranslationManager.Translate("am_permit_status", "Status", reportLang), row, 9, 0);

            if (isPDF)
                SetTableHeaderStyle(workSheet.Rows[row], 10);
            currentWsRow++;
        }
    }
}
