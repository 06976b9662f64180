/*
 * Builds a PDF report of administrator activity: a title row of column labels, then, for each
 * requested administrator, a highlighted name row followed by one row per trace message in the
 * given time window. GenerateReport sets up the worksheet and calls CreateHeader, CreateFooter and
 * PrintTableHeader. It then fills rows through PrintAdminData and sets equal column widths. Row
 * position lives in the shared currentWsRow field, which only grows, so each writer appends below
 * the previous one. Any failure is logged and turns the result into null instead of a file name.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Reports
{
    public class AdministratorReportADV : ReportBase
    {
        const string reportName = "AdministratorReport";
        string reportHeaderTitle;
        IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Starting value only; GenerateReport replaces it with a width derived from the
        /// worksheet's page width before any column is sized.
        /// </summary>
        double maxTableWidth = 170;

        /// <summary>
        /// Drives both the equal column widths at the end of GenerateReport and the span of the
        /// header style, so it must match the five cells written per row.
        /// </summary>
        int numberOfColumns = 5; //time,action, object type, object, message

        /// <summary>
        /// Shared write cursor: the table header uses the first row, and each admin block continues
        /// from wherever the previous one stopped.
        /// </summary>
        int currentWsRow = 0;
        int currentWsCol = 0;
        public AdministratorReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {  }
        
        /// <summary>
        /// Returns the saved file name, or null if building or saving throws.
        /// </summary>
        public string GenerateReport(List<int> adminIds,DateTime from, DateTime to)
        {
            Log(Message.ReportGenerationStart, reportName, "Generate start");

            var filename = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("csm_administrator_report", "Administrator report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Point, LengthUnit.Centimeter);
                workSheet.Cells.Style.WrapText = true;
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("csm_administrator_report", "Administrator report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                CreateHeader();
                CreateFooter();
                PrintTableHeader();

                // An id with no matching administrator is skipped with no row at all, and a
                // repeated id prints that administrator's block twice.
                foreach (var aID in adminIds)
                {
                    Administrator admin = Fentevo.DomainMapper.FentevoObjectCollection<Administrator>.GetIfSet(aID);
                    if (admin == null)
                        continue;

                    var aData = new AdminData();
                    aData.Admin = admin;
                    // Only trace entries between from and to for this administrator's Id are
                    // attached to the block.
                    aData.AdminTraceMessage = Fentevo.Application.Repositories.AdminsRepository.FindAdminTrace(from, to,admin.Id);

                    PrintAdminData(aData);
                }

                // Each column gets the same share; for example, a 17 cm table width gives five
                // columns of 3.4 cm.
                for (int i = 0; i < numberOfColumns; i++)
                {
                    workSheet.Columns[i].SetWidth(maxTableWidth / numberOfColumns, LengthUnit.Centimeter);
                }
                // Scales the printout so all columns fit across one page.
                workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

                // Built from the year and month without zero padding, the UTC time in milliseconds
                // and the enum name "PDF" as the extension.
                filename = $"AdministratorReport_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{FileFormat.PDF.ToString()}";

                // A save failure is logged and null is returned.
                try
                {
                    Save(filename, FileFormat.PDF);
                    Log(Message.ReportGenerationStart, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.ReportGenerationError, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            }
            catch (Exception e)
            {
                // Covers failures while building the sheet, before any save attempt, with the same
                // null result.
                Log(Message.ReportGenerationError, reportName, e.Message, e);
                return null;
            }

            return filename;
        }

        /// <summary>
        /// Writes a banner row with a label in column 0 and the name in column 1, then one row per
        /// trace message; an administrator with no messages still gets the banner row.
        /// </summary>
        private void PrintAdminData(AdminData adminData)
        {
            currentWsCol = 0;

            WriteData(TranslationManager.Translate("csm_administrator", "Administrator", reportLang) + ":", currentWsRow, currentWsCol++);
            WriteData(adminData.Admin.Lastname + " " + adminData.Admin.Name, currentWsRow, currentWsCol);
            SetTableDataStyle(workSheet.Rows[currentWsRow]);
            workSheet.Rows[currentWsRow].Style.Font.Color = SpreadsheetColor.FromArgb(0x7D2121);
            // GemBox font sizes are in twentieths of a point, so 200 means 10 points.
            workSheet.Rows[currentWsRow].Style.Font.Size = 200;
            workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            currentWsRow++;

            foreach (var tmsg in adminData.AdminTraceMessage)
            {
                currentWsCol = 0;
                WriteData(tmsg.Time.ToShortDateString() + " - " + tmsg.Time.ToShortTimeString(), currentWsRow, currentWsCol++);
                WriteData(tmsg.Action.DeclaredName(), currentWsRow, currentWsCol++);
                WriteData(tmsg.ObjectType, currentWsRow, currentWsCol++);
                WriteData(tmsg.ObjectName, currentWsRow, currentWsCol++);
                // The stored message is used as a translation key; when no translation exists, the
                // fixed fallback text is shown.
                WriteData(TranslationManager.Translate(tmsg.Message, "Unknow message", reportLang), currentWsRow, currentWsCol);
                SetTableDataStyle(workSheet.Rows[currentWsRow]);
                workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                currentWsRow++;
            }
        }

        /// <summary>
        /// The five labels are written in the same column order that PrintAdminData uses for
        /// message rows.
        /// </summary>
        private void PrintTableHeader()
        {
            currentWsCol = 0;
            WriteData(TranslationManager.Translate("blk_event_time", "Event time", reportLang), currentWsRow, currentWsCol++);
            WriteData(TranslationManager.Translate("am_stat_actions", "Action", reportLang), currentWsRow, currentWsCol++);
            WriteData(TranslationManager.Translate("trace_objecttype", "Object type", reportLang), currentWsRow, currentWsCol++);
            WriteData(TranslationManager.Translate("am_fd_object", "Object", reportLang), currentWsRow, currentWsCol++);
            WriteData(TranslationManager.Translate("trace_message", "Message", reportLang), currentWsRow, currentWsCol++);
            SetTableHeaderStyle(workSheet.Rows[currentWsRow], numberOfColumns);
            currentWsRow++;

        }

        private class AdminData
        {
            public Administrator Admin { get; set; }
            public List<TraceMessage> AdminTraceMessage { get; set; }
        }
    }
}
