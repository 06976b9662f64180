/*
 * Builds a one-sheet spreadsheet report from rows already fetched by an SQL query and saves it in
 * the requested format, returning the saved file name or null on any failure. GenerateReport
 * parses the optional column widths, then calls the GemBox helpers in order: a print header naming
 * the report, the footer, and the body cells. After that it applies the widths and PDF page
 * fitting, then calls Save. The worksheet, document and report language come from ReportBase.
 */
using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain;
using System;
using System.Collections.Generic;

namespace Fentevo.Application.Reports
{
    public class SQLReportGenerator : ReportBase
    {
        IMessageLog lm = MessageLogFactory.GetMessageLogger();

        public SQLReportGenerator(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        public string GenerateReport(List<Object[]> reportData, SQLReport sqlReportData, string sqlQuery)
        {
            string outputFileName = "";
            try
            {
                // Any exception from sheet setup, width parsing or body writing is caught by the
                // outer handler, which logs it and returns null instead of a file name.
                lm.LogMessage(Message.ReportGenerationFinished, "Generate SQLReport");

                //Create worksheet and translate name
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                if (sqlReportData.Landsacpe)
                    workSheet.PrintOptions.Portrait = false;

                //For all ColumnsWidth, create column widths
                //if not defined use 100/amount of columns
                List<int> colWitdh = new List<int>();
                // Each width entry may be a bare number or a "label=number" pair, and only the
                // text after the first '=' is parsed. For example "Name=30" gives 30. An entry
                // that fails to parse, including one ending in '=', gets an even share, so with
                // four entries that is (int)(100f / 4) = 25.
                if(sqlReportData.ColumnsWidth != null)
                {
                    int colonIndex, colWidthValue;
                    string colWidthStr;
                    foreach(string colWidth in sqlReportData.ColumnsWidth)
                    {
                        colWidthStr= colWidth;                        
                        colonIndex = colWidthStr.IndexOf('=');
                        if(colonIndex > -1)
                        {
                            // When '=' is the last character the whole entry is kept, so TryParse
                            // fails and the even-share fallback is used.
                            if (colonIndex + 1 < colWidth.Length)
                            {
                                colWidthStr = colWidthStr.Substring(colonIndex + 1).Trim();
                            }
                        }

                        if(Int32.TryParse(colWidthStr, out colWidthValue))
                        {
                            colWitdh.Add(colWidthValue);
                        }
                        else
                        {
                            colWitdh.Add((int)(100f / sqlReportData.ColumnsWidth.Count));
                        }
                    }
                }

                //Report header
                CreateHeaderGemBox(workSheet, sqlReportData.SQLReportName, sqlReportData.Description, sqlQuery);
                //Create footer
                CreateFooter();
                //Create SQLReport body
                CreateSQLReportBodyGemBox(workSheet, reportData, colWitdh);

                //set each column width
                for (int i = 0; i < colWitdh.Count; i++)
                {
                    // This runs after the body has auto-fitted its columns, so explicit widths, in
                    // centimetres, override AutoFit for the first colWitdh.Count columns.
                    workSheet.Columns[i].SetWidth(colWitdh[i], LengthUnit.Centimeter);
                }

                //If pdf set Print to 1 page
                if(sqlReportData.OutputFormat == FileFormat.PDF)
                {
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                //Create outputfile name
                outputFileName = "SQLReport_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + sqlReportData.OutputFormat.ToString();

                // Save errors are logged with a fixed label and give null, so callers must treat
                // null as failure.
                try
                {
                    //save the file to outputdir
                    Save(outputFileName, sqlReportData.OutputFormat);
                    Log(Message.ReportGenerationStarted, "SQLReport", "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    lm.LogMessage(Message.ErrorGenerateReport, "GenerateReport", ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                lm.LogMessage(Message.ErrorGenerateReport, ex.Message, ex);
                return null;
            }

            return outputFileName;

        }

        #region GemBox specific code
        /// <summary>
        /// Only the centre of the first-page header is filled; the default page then reuses that
        /// same header, so every page shows the translated title and the report name in brackets.
        /// </summary>
        private void CreateHeaderGemBox(ExcelWorksheet worksheet, string sqlReportName,string description,string SQLStatement)
        {
            var headerFooter = worksheet.HeadersFooters;

            //Name of the containing area
            headerFooter.FirstPage.Header.CenterSection.Content = TranslationManager.Translate("mm_SQLReport", "SQL Report", reportLang)+" ("+sqlReportName+")";
            
            headerFooter.DefaultPage.Header = headerFooter.FirstPage.Header;
        }

        /// <summary>
        /// Writes reportData as plain text from cell (0,0), one worksheet row per array and one
        /// column per element, without any column heading row.
        /// </summary>
        private void CreateSQLReportBodyGemBox(ExcelWorksheet worksheet, List<Object[]> reportData, List<int> colLength=null)
        {
            string value = "";
            int tableWSRow = 0, tableWSCol = 0;

            foreach (Object[] reportRow in reportData)
            {
                tableWSCol = 0;

                foreach (Object reportValueOject in reportRow)
                {
                    // A null database value becomes the literal text "null" rather than an empty
                    // cell.
                    if (reportValueOject != null)
                        value= reportValueOject.ToString();
                    else
                        value = "null";

                    worksheet.Cells[tableWSRow, tableWSCol].Value = value;

                    tableWSCol++;
                }

                tableWSRow++;
            }

            // tableWSCol still holds the element count of the last row, so that many columns are
            // auto-fitted; with no rows nothing is fitted.
            for (int i = 0; i < tableWSCol; i++)
                worksheet.Columns[i].AutoFit();
        }
        #endregion
    }
}
