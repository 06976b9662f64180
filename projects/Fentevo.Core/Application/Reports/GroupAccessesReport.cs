/*
 * Lists every access group by name, with its accesses as "Location > Timetable > Action" text, in
 * a two-column spreadsheet that the base class saves in the requested format. GenerateReport sets
 * up the page and properties, writes the header, loads all AccessesCollection items sorted by name
 * and hands them to CreateReportBody. Both writers use currentWsRow as the next free row. The PDF
 * and non-PDF layouts differ: PDF puts each group on one wrapped row and applies the place filter,
 * while other formats list each access on its own row without filtering.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Reports
{
    public class GroupAccessesReport : ReportBase
    {
        const string reportName = "GroupAccessesReport";
        string reportHeaderTitle;
        private DateTime StartDate = new DateTime();
        private DateTime StopDate= new DateTime();
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        bool hasTA;
        bool hasTAKit;
        bool hasAC;
        IMessageLog lm = MessageLogFactory.GetMessageLogger();
        IMessageLog log = MessageLogFactory.GetMessageLogger();
        private int currentWsRow = 0;
        /// <summary>
        /// Usable table width in inches; it is replaced by the full page width before columns are
        /// sized.
        /// </summary>
        private double maxTableWidth = 190;
        /// <summary>
        /// Column shares of the table width: 20% for the group name and 80% for the accesses.
        /// </summary>
        private double[] columnPercentage = new double[] { 0.20, 0.80 };
        private bool isPDF = false;

        public GroupAccessesReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        /// <summary>
        /// Returns the saved file name, or null on any failure. PlaceIds limits the listed accesses
        /// only in PDF output, and a null list means no place filter.
        /// </summary>
        public string GenerateReport(
                             DateTime fromTime,
                             DateTime toTime,
                             List<int> PlaceIds,
                      FileFormat OutputFormat)
        {
            hasTA = CodeksConfigManager.haveLicense(5, 0);
            hasTAKit = CodeksConfigManager.haveLicense(6, 0);
            hasAC = CodeksConfigManager.haveLicense(4, 0);

            Log(Message.JLS_REPORT_STARTED, reportName, "Generate start", null);
            StartDate = fromTime;
            StopDate = toTime;
            exportFormat = OutputFormat;
            string fileName = string.Empty;

            reportHeaderTitle = TranslationManager.Translate("report_group_accesses", "Group Accesses Report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));

                // This report is always laid out in portrait, whatever the caller wants.
                workSheet.PrintOptions.Portrait = true;
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                }

                    spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_group_accesses", "Group accesses report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                CreateHeader();
                CreateFooter();

                // Converts the page width from points to inches, with no inch taken off for
                // margins.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Point, LengthUnit.Inch);

                CreateColumnHeaders();


                List<AccessesCollection> acList = FentevoObjectCollection<AccessesCollection>.GetAll();
                // String.Compare orders the names with culture rules, and a null name sorts before
                // any text.
                acList.Sort(delegate(AccessesCollection x, AccessesCollection y)
                {
                    return String.Compare(x.Name, y.Name);
                });


                CreateReportBody(acList, PlaceIds);

                if (isPDF) // change to auto fit the content
                {
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Inch);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Save Excel document.
                fileName = "GroupAccessesReport" + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    Save(fileName, OutputFormat);
                    Log(Message.JLS_REPORT_STARTED, reportName, "Generation successfully finished", null);
                }
                catch (Exception exSave)
                {
                    Log(Message.JLS_EXCEPTION, reportName, "Error saving report: " + exSave.Message, exSave);
                    return null;
                }

            }
            catch (Exception ex)
            {
                Log(Message.JLS_EXCEPTION, reportName, ex.Message, ex);
                return null;
            }
            return fileName;
        }

        private void CreateReportBody(List<AccessesCollection> acList, List<int> PlaceIds)
        {
            int wsRow = currentWsRow;

            foreach (AccessesCollection ac in acList)
            {
                int wsCol = 0;

                // The accesses are looked up for each group as of StartDate, the report's start
                // time.
                List<Access> accesses = AccessGroupsRepository.GetAccessesForGroup(ac.Id, StartDate, null);

                // In PDF, each group fills one row whose second cell holds all matching accesses,
                // one per line.
                if (isPDF)
                {
                    string accessesStr = "";
                    foreach (Access a in accesses)
                    {
                        // Accesses outside PlaceIds are left out; with a null PlaceIds every
                        // access is kept.
                        if (PlaceIds != null && !PlaceIds.Contains(a.PlaceId))
                            continue;
                        accessesStr += a.ToString(true, false) + Environment.NewLine;
                    }

                    // A group with no matching access is skipped entirely and uses no row.
                    if (accessesStr == "")
                        continue;

                    // Removes the newline added after the last access so that the cell does not
                    // end with an empty line.
                    accessesStr = accessesStr.TrimEnd(Environment.NewLine.ToCharArray());

                    WriteData(ac.Name, wsRow, wsCol++);

                    WriteData(accessesStr, wsRow, wsCol++);
                    SetRowDataStyle(workSheet.Rows[wsRow], columnPercentage.Length - 1);
                    wsRow++;
                }
                else
                {
                    // In other formats, the group name shares its first row with the first access,
                    // and each further access goes on the next row in column 1.
                    WriteData(ac.Name, wsRow, wsCol++);
                    foreach (Access a in accesses)
                    {
                        WriteData(a.ToString(true, false), wsRow++, wsCol);
                    }
                    // A group with no accesses still takes one row, so that the next group's name
                    // does not overwrite this one.
                    if (accesses.Count == 0)
                        wsRow++;
                }
            }

            // Saves the row after the last one used for later writers.
            currentWsRow = wsRow;
        }

        private void CreateColumnHeaders()
        {
            int wsRow = currentWsRow;
            int wsCol = 0;
            WriteData(TranslationManager.Translate("mm_group", "Group", reportLang), wsRow, wsCol++);
            // The second title shows the parts of each access text joined with " > ".
            WriteData(TranslationManager.Translate("takit_place", "Location", reportLang) + " > " + TranslationManager.Translate("takit_timetable", "Timetable", reportLang) + " > " + TranslationManager.Translate("trace_action", "Action", reportLang), wsRow, wsCol++);
            if(isPDF)
                SetTableHeaderStyle(workSheet.Rows[wsRow], columnPercentage.Length);
            // Moves the shared row below the header so the body starts on the next row.
            currentWsRow++;
        }
    }

}
