/*
 * Builds a seven-column spreadsheet of the users on each controller found at the given places,
 * with department, readers, passages, timetables and actions, then saves it through the base
 * report and returns the file name. GenerateReport drives the run: it creates the workbook and
 * worksheet, sets print options and metadata, writes header and footer, the column header row and
 * the data rows, and for PDF fixes column widths before saving. The row cursor currentWsRow is
 * shared, so CreateColumnHeaders must run before AddControllerUsers for data to start below the
 * header. isPDF, set early in GenerateReport, turns on wrapping and table styles in both helpers.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Definitions;
using System;
using System.Collections.Generic;
using System.Text;

namespace Fentevo.Application.Reports
{
    public class UsersOnControllerReport : ReportBase
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        private const string reportName = "UsersOnController";
        private string reportHeaderTitle;
        /// <summary>
        /// Next worksheet row to write; the header row goes at its current value and each data row
        /// advances it by one.
        /// </summary>
        private int currentWsRow = 0;
        private double maxTableWidth = 190;
        /// <summary>
        /// One share per column, seven entries of 0.125 each, so the table fills 0.875 of the page
        /// width; its length also sets how many columns get styled and sized.
        /// </summary>
        private double[] columnPercentage = new double[] { 0.125, 0.125, 0.125, 0.125, 0.125, 0.125, 0.125};
        /// <summary>
        /// Read before layout to choose landscape and set back to Portrait once a run reaches its
        /// end.
        /// </summary>
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        private bool isPDF = false;

        public UsersOnControllerReport()
            : base()
        {
            // The default-language setting falls back to "en" when it is null; the setting is read
            // twice, once for the test and once for the value.
            this.reportLang = SettingsRepository.GetValue(Setting.DefaultLanguage.ToString()) == null ? "en" : SettingsRepository.GetValue(Setting.DefaultLanguage.ToString());
        }

        public UsersOnControllerReport(string lang) : base(lang)
        {
            this.reportLang = SettingsRepository.GetValue(Setting.DefaultLanguage.ToString()) == null ? "en" : SettingsRepository.GetValue(Setting.DefaultLanguage.ToString());
            // A non-empty language argument overrides the setting; null or empty keeps the
            // default.
            if (!String.IsNullOrEmpty(lang))
                this.reportLang = lang;
        }

        public string GenerateReport(FileFormat OutputFormat, List<int> placeIds)
        {
            Log(Message.MSG_INFO, reportName, "Generate start");

            exportFormat = OutputFormat;
            string saveFile = String.Empty;
            this.reportHeaderTitle = TranslationManager.Translate("report_users_on_controller", "Users on controller report", reportLang);

            try
            {
                this.spreadsheetDoc = new ExcelFile();
                this.workSheet = this.spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(this.reportLang));

                // remove gridlines when printing
                this.workSheet.PrintOptions.PrintGridlines = false;
                // set a small left & right margin
                this.workSheet.PrintOptions.LeftMargin = 0.35;
                this.workSheet.PrintOptions.RightMargin = 0.35;

                // Wrapping matters for PDF because the multi-valued cells hold one entry per line.
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    this.workSheet.Cells.Style.WrapText = true;
                }
                // Page width is already in inches so each column gets
                // maxTableWidth times its share, e.g. 8.27 * 0.125 ≈ 1.03 inches.
                maxTableWidth = workSheet.PrintOptions.PageWidth;

                // document metadata
                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Author] = "Examplesoft Access";
                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_users_on_controller", "Users on controller report", reportLang);
                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] =  SettingsRepository.GetValue("company_name", "");

                // Only Landscape changes the print setup; any other value leaves the worksheet's
                // default orientation.
                if (pageOrientation == PageOrientation.Landscape)
                    workSheet.PrintOptions.Portrait = false;

                CreateHeader (workSheet);
                CreateFooter (workSheet);
                CreateColumnHeaders();

                AddControllerUsers(placeIds);

                if (isPDF)
                {
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        // SetWidth runs after AutoFit and overrides it, so the fixed share of the
                        // page width is the width that remains.
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Inch);
                    }
                    // Scales printing so all columns fit on one page across.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Year and month are not zero-padded, the UTC milliseconds keep names distinct,
                // and the extension is the enum name, such as "PDF" for FileFormat.PDF.
                saveFile = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{OutputFormat}";

                try
                {
                    base.Save(saveFile, OutputFormat);
                    Log(Message.MSG_INFO, reportName, $"Generation successfully finished");
                }
                catch (Exception ex)
                {
                    // A failed save is only logged, so the file name is still returned even though
                    // nothing may have been written.
                    Log(Message.MSG_ERROR, reportName, $"Error saving report: {ex.Message}", ex);
                }
            }
            catch (Exception ex)
            {
                Log(Message.MSG_ERROR, reportName, ex.Message, ex);
                // Any failure while building the sheet returns null instead of a file name.
                return null;
            }

            pageOrientation = PageOrientation.Portrait;

            return saveFile;
        }

        private void CreateColumnHeaders()
        {
            int wsRow = currentWsRow;
            int wsCol = 0;
            
            // The seven headers must stay in the same order as the seven WriteData calls in
            // AddControllerUsers; the door list lands under the Passage header.
            base.WriteData(TranslationManager.Translate("blk_controller", "Controller", reportLang), wsRow, wsCol++);
            base.WriteData(TranslationManager.Translate("mm_user", "User", reportLang), wsRow, wsCol++);
            base.WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), wsRow, wsCol++);
            base.WriteData(TranslationManager.Translate("hw_reader", "Reader", reportLang), wsRow, wsCol++);
            base.WriteData(TranslationManager.Translate("am_stat_passage", "Passage", reportLang), wsRow, wsCol++);
            base.WriteData(TranslationManager.Translate("takit_timetable", "Urnik", reportLang), wsRow, wsCol++);
            base.WriteData(TranslationManager.Translate("trace_action", "Action", reportLang), wsRow, wsCol++);

            if (isPDF)
            {
                // Styles as many header cells as columnPercentage has entries.
                base.SetTableHeaderStyle(workSheet.Rows[wsRow], columnPercentage.Length);
            }

            this.currentWsRow++;
        }

        private void AddControllerUsers(List<int> passages)
        {
            HardwareDataCollector hdc = new HardwareDataCollector();
            // The places passed to GenerateReport are collected as of the current time; each key
            // of the resulting Users map is one controller.
            hdc.CollectHardwareDataForPlaces(passages, DateTime.Now, false);

            foreach (var controller in hdc.Users.Keys)
            {
                ControllerData cd = new ControllerData(controller);
                // Users is called before ControllerUsers and its result is discarded;
                // ControllerUsers supplies the rows.
                cd.Users();
                List<ControllerUser> usersData = cd.ControllerUsers();

                var controllerName = controller.Name;

                foreach (var uckey in usersData)
                {
                    int wsCol = 0;

                    var door = "";
                    var reader = "";
                    var timetable = "";
                    var action = "";

                    foreach (var d in uckey.Doors)
                    {
                        // Each list is joined one entry per line, so a user with readers A and B
                        // gets the cell text "A", newline, "B".
                        door += d + Environment.NewLine;
                    }

                    if (!string.IsNullOrEmpty(door))
                    {
                        // TrimEnd removes the whole run of trailing CR and LF characters, dropping
                        // the last separator; an empty list leaves "" and skips the trim.
                        door = door.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    foreach (var r in uckey.Readers)
                    {
                        reader += r + Environment.NewLine;
                    }

                    if (!String.IsNullOrEmpty(reader))
                    {
                        reader = reader.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    foreach (var a in uckey.Actions)
                    {
                        action += a + Environment.NewLine;
                    }

                    if (!String.IsNullOrEmpty(action))
                    {
                        action = action.TrimEnd(Environment.NewLine.ToCharArray());
                    }

                    foreach (var t in uckey.Timetables)
                    {
                        timetable += t + Environment.NewLine;
                    }

                    if (!String.IsNullOrEmpty(timetable))
                    {
                        timetable = timetable.TrimEnd(Environment.NewLine.ToCharArray());
                    }
                 
                    base.WriteData(controllerName, currentWsRow, wsCol++, 0);
                    base.WriteData(uckey.User, currentWsRow, wsCol++, 0);
                    base.WriteData(uckey.Department, currentWsRow, wsCol++, 0);
                    base.WriteData(reader, currentWsRow, wsCol++, 0);
                    base.WriteData(door, currentWsRow, wsCol++, 0);
                    base.WriteData(timetable, currentWsRow, wsCol++, 0);
                    base.WriteData(action, currentWsRow, wsCol++, 0);

                    if (isPDF)
                    {
                        base.SetTableDataStyle(workSheet.Rows[currentWsRow]);
                    }

                    // Only the first row of each controller shows its name; the rows after it
                    // leave that cell blank so they read as a group.
                    controllerName = "";

                    currentWsRow++;
                }
            }

            if (isPDF)
            {
                // After the last data row, the following blank row also gets the data style and
                // the cursor moves past it.
                base.SetTableDataStyle(workSheet.Rows[currentWsRow]);
            }

            currentWsRow++;
        }

    }
    
}
