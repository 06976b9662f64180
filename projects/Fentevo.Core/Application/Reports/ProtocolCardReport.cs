/*
 * Builds a protocol card status report on a new worksheet and saves it in the requested format,
 * returning the file name or null on any failure. GenerateReport sets up the page, header and
 * footer, writes a translated header row, then writes one row per status the repository returns.
 * For PDF it also wraps text, styles rows, splits the width evenly across the columns and fits the
 * sheet to one page wide. PrintTableHeader and PrintTableRow share currentWsRow, each writing the
 * current row and then advancing it, so the header has to be written first to land on row 0.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Text;

namespace Fentevo.Application.Reports
{
    public class ProtocolCardReport : ReportBase
    {
        private const string reportName = "ProtocolCardReport";
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Holds 170 only until GenerateReport replaces it with the page width minus the right
        /// margin, converted from points to centimeters.
        /// </summary>
        double maxTableWidth = 170;
        /// <summary>
        /// Must match the four cells PrintTableHeader and PrintTableRow write, because the PDF step
        /// sizes exactly this many columns.
        /// </summary>
        int numberOfColumns = 4;
        private int currentWsRow = 0;
        private int currentWsCol = 0;
        private bool isPDF = false;

        public ProtocolCardReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        /// <summary>
        /// The show flags go straight to the repository to choose which statuses are listed.
        /// </summary>
        public string GenerateReport(bool showUndefined, bool showPending, bool showChanged, bool showCanceled, bool showError, FileFormat format, string path = null)
        {
            Log(Message.ReportGeneratorStart, reportName, "Generate start");
            string fileName = string.Empty;
           
            try
            {
                // Must be set before any rows are written, since both print methods read it to
                // decide whether to apply PDF styling.
                isPDF = format == FileFormat.pdf;

                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Point, LengthUnit.Centimeter);
                
                if (isPDF)
                {
                    workSheet.Cells.Style.WrapText = true;
                }
               
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("csm_protocol_card_report", "Protocol card report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;


                CreateHeader();
                CreateFooter();

                PrintTableHeader();
                var statuses = UsersRepository.GetProtocolCardStatus(showUndefined, showPending, showChanged, showCanceled, showError);
                foreach (var status in statuses)
                {
                    PrintTableRow(status);
                }

                if (isPDF)
                {
                    for (int i = 0; i < numberOfColumns; i++)
                    {
                        // Each column gets an equal share, so a 20 cm table width gives four 5 cm
                        // columns.
                        workSheet.Columns[i].SetWidth(maxTableWidth / numberOfColumns, LengthUnit.Centimeter);
                    }
                    
                    // Scales the sheet so its full width fits on a single page.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                    
                }

                try
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        var dateTimeNow = DateTime.Now;
                        // Year and month are plain integers, so they are not zero-padded, and the
                        // format value supplies the extension.
                        fileName = $"ProtocolCardReport_{dateTimeNow.Year}_{dateTimeNow.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{format}";
                        Save(fileName, format);
                    }
                    else
                    {
                        // When a path is given, only its file name part is returned, not the full
                        // path.
                        fileName = System.IO.Path.GetFileName(path);
                        SaveFullPath(path, format);
                    }
                    Log(Message.ReportGeneratorStart, reportName, "Generation successfully finished");
                }
                catch (System.Exception ex)
                {
                    // A save failure is logged and returns null instead of a file name.
                    Log(Message.ReportGeneratorError, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
               


            }
            catch (System.Exception ex)
            {
                // Catches failures from building the sheet or reading statuses, which the inner
                // catch does not cover.
                Log(Message.ReportGeneratorError, reportName, ex.Message, ex);
                return null;
            }
            

            return fileName;
        }

        void PrintTableRow(ProtocolCardStatus status)
        {
            // Resets to the first column because currentWsCol keeps its value from the previous
            // row.
            currentWsCol = 0;

            var userName = status.LastAndFirstName;
            var card = status.Card;
            var statusString = status.Status.DeclaredName();


            var changedAt = string.Empty;
            // DateTime.MinValue counts as never changed, so those rows get an empty time cell
            // instead of a placeholder date.
            if (status.ChangedAt > DateTime.MinValue)
            {
                changedAt = status.ChangedAt.ToString();
            }

            WriteData(userName, currentWsRow, currentWsCol++);
            WriteData(card, currentWsRow, currentWsCol++);
            WriteData(statusString, currentWsRow, currentWsCol++); 
            WriteData(changedAt, currentWsRow, currentWsCol++);

            if (isPDF)
            {
                SetTableDataStyle(workSheet.Rows[currentWsRow]);
            }

            // Advancing here is what puts the next status on its own row.
            currentWsRow++;
        }

        void PrintTableHeader()
        {
            currentWsCol = 0;


            string user = TranslationManager.Translate("mm_user", "User", reportLang);
            string card = TranslationManager.Translate("mm_card", "Card", reportLang);
            string status = TranslationManager.Translate("mm_status", "Status", reportLang);
            // Labels the fourth column with the translation for time, since that column holds
            // ChangedAt.
            string changedAt = TranslationManager.Translate("mm_time", "Time", reportLang);

            WriteData(user, currentWsRow, currentWsCol++);
            WriteData(card, currentWsRow, currentWsCol++);
            WriteData(status, currentWsRow, currentWsCol++);
            WriteData(changedAt, currentWsRow, currentWsCol++);

            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[currentWsRow], numberOfColumns);
            }

            currentWsRow++;
        }
    }
}
