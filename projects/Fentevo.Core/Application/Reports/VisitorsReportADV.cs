/*
 * Builds a visitor report for the given visitor ids, with one summary row per visitor followed by
 * one indented row per hardware event of that visitor. GenerateReport sets landscape orientation
 * and turns off gridlines for every format, then writes the header, footer and table header before
 * calling CreateReportBody. CreateTableHeader and CreateReportBody share the row cursor
 * currentWsRow and the column cursor colOffset. Each row resets colOffset to 0 and increments
 * currentWsRow once it is written. PDF output additionally gets styled rows and equal-width,
 * wrapped columns, and the method returns the saved file name, or null on failure.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;


namespace Fentevo.Application.Reports
{
    public class VisitorsReportADV : ReportBase
    {
        private const string reportName = "VisitorsReport";

        private string reportHeaderTitle;

        private bool isPDF;

        /// <summary>
        /// Column count used both for header styling and for the equal PDF column widths; it must
        /// match the nine titles written in CreateTableHeader.
        /// </summary>
        private static int NUMBER_OF_COLUMNS = 9;

        private int colOffset;

        private int currentWsRow = 0;

        public VisitorsReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        public string GenerateReport(List<int> visitorIds, FileFormat exportFormat)
        {
            Log(Message.App_ReportGenerator, reportName, "Generate start");
            // If the key has no translation, the title falls back to the internal report name
            // rather than a readable phrase.
            reportHeaderTitle = TranslationManager.Translate("report_visitors", reportName, reportLang);
            string fileName = string.Empty;
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                isPDF = exportFormat.Equals(FileFormat.PDF);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_visitors", "Visitor report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                workSheet.PrintOptions.Portrait = false;
                CreateHeader();
                CreateFooter();
                CreateTableHeader();
                CreateReportBody(visitorIds);
                if (isPDF)
                {
                    // Printable width in centimetres is divided evenly; for example, 25.2 cm
                    // across nine columns gives each column 2.8 cm.
                    double tableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Point, LengthUnit.Centimeter);
                    for (int i = 0; i < NUMBER_OF_COLUMNS; i++) { workSheet.Columns[i].SetWidth((tableWidth / NUMBER_OF_COLUMNS), LengthUnit.Centimeter); }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                    // Wrapping is enabled after the widths are fixed, so long text grows rows
                    // instead of widening columns.
                    workSheet.Cells.Style.WrapText = true;
                }
                // DateTime.Now is read separately for the year and the month, and the UTC
                // milliseconds keep names distinct between runs.
                fileName = "VisitorsReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + exportFormat.ToString();
                try
                {
                    Save(fileName, exportFormat);
                    Log(Message.App_ReportGenerator, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.App_Error, reportName, "Error saving report: " + ex.Message, ex);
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

        private void CreateTableHeader()
        {
            colOffset = 0;
            WriteData(TranslationManager.Translate("mm_card", "Card", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("am_fd_name_and_lastname", "Name and lastname", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("am_fd_visit_to_person", "Visit to", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("mm_company", "Company", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("am_fd_arrival", "Arrival", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("am_fd_leave", "Leave", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("mm_access_group", "Access group", reportLang), currentWsRow, colOffset++);
            WriteData(TranslationManager.Translate("am_fd_comment", "Comment", reportLang), currentWsRow, colOffset++);
            if (isPDF) SetTableHeaderStyle(workSheet.Rows[currentWsRow], NUMBER_OF_COLUMNS);
            currentWsRow++;
        }

        /// <summary>
        /// Visitors are written in the order of visitorIds, and each visitor's event rows directly
        /// follow its summary row.
        /// </summary>
        private void CreateReportBody(List<int> visitorIds)
        {
            foreach (int id in visitorIds)
            {
                colOffset = 0;
                ActiveVisitor visitor = AddonFrontDeskRepository.GetActiveVisitor(id);

                WriteData(visitor.Card ?? string.Empty, currentWsRow, colOffset++);
                WriteData(visitor.Firstname + " " + visitor.Lastname, currentWsRow, colOffset++);
                WriteData(visitor.DocumentNumber ?? string.Empty, currentWsRow, colOffset++);
                WriteData(visitor.visitto ?? string.Empty, currentWsRow, colOffset++);
                WriteData(visitor.Company ?? string.Empty, currentWsRow, colOffset++);
                // A time equal to DateTime.MinValue is treated as not recorded and leaves the cell
                // empty.
                WriteData(visitor.TimeIn > DateTime.MinValue ? visitor.TimeIn.ToString() : string.Empty, currentWsRow, colOffset++);
                WriteData(visitor.TimeOut > DateTime.MinValue ? visitor.TimeOut.ToString() : string.Empty, currentWsRow, colOffset++);
                WriteData(visitor.AccessGroupName ?? string.Empty, currentWsRow, colOffset++);
                WriteData(visitor.Comments ?? string.Empty, currentWsRow, colOffset++);
                if (isPDF)
                {
                    // The font increase comes after SetTableDataStyle, so it applies on top of the
                    // data style rather than being replaced by it.
                    SetTableDataStyle(workSheet.Rows[currentWsRow], 0);
                    workSheet.Rows[currentWsRow].Style.Font.Size += 20;
                }
                currentWsRow++;

                // Event rows leave column 0 blank to indent them under the visitor, then put the
                // time, event name and place in columns 1 to 3.
                foreach (HardwareEvent hwEvent in HardwareEventsRepository.GetVisitorEvents(visitor.Id))
                {
                    colOffset = 0;
                    WriteData(string.Empty, currentWsRow, colOffset++);
                    WriteData(hwEvent.EventTime.ToString(), currentWsRow, colOffset++);
                    WriteData(hwEvent.EventName, currentWsRow, colOffset++);
                    // The place cell passes 6 as an extra WriteData argument only in PDF output,
                    // and 0 otherwise.
                    WriteData(hwEvent.PlaceName ?? string.Empty, currentWsRow, colOffset++, isPDF ? 6 : 0);
                    if (isPDF)
                    {
                        SetTableDataStyle(workSheet.Rows[currentWsRow], 1);
                        workSheet.Rows[currentWsRow].Style.Font.Size += 20;
                    }
                    currentWsRow++;
                }
            }
        }
    }
}
