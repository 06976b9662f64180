/*
 * Builds a blocker event report as a one-sheet spreadsheet and saves it as a PDF file.
 * GenerateReport creates the inherited spreadsheetDoc and workSheet, then adds the header and
 * footer. It writes the table header, queries hardware events with the caller's filters, writes
 * one row per event, sets the column widths and saves. CreateTableHeader and AddHardwareEvents
 * share currentWsRow, so the header must be written before the events for the rows not to overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Logger;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Reports
{
    public class BlockerEventReport : ReportBase
    {
        const string reportName = "BlockerEventReport";
        string reportHeaderTitle;
        const int defaultColWidth = 20;
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        private const int MAXTABLEWIDTH = 200;
        /// <summary>
        /// Copied from the GenerateReport arguments and passed to
        /// HardwareEventsRepository.FindEvents as the date range.
        /// </summary>
        private DateTime StartDate;
        private DateTime StopDate;
        /// <summary>
        /// The next worksheet row to write. It starts at 0, so the table header takes row 0 and
        /// events begin at row 1.
        /// </summary>
        private int currentWsRow = 0;

        /// <summary>
        /// Holds one share per table column, seven in all, matching the seven header titles. Each
        /// share times 200 mm gives a column width: 0.21 gives a 42 mm Passage column.
        /// </summary>
        private double[] columnPercentage = { 0.12, 0.09, 0.21, 0.14, 0.1, 0.08, 0.27 };


        public BlockerEventReport()
        {
            // Falls back to "en" when the DefaultLanguage setting is null.
            reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");
        }

        public BlockerEventReport(string lang)
            : base(lang)
        {
            // The setting or "en" is used unless a non-empty lang is passed.
            reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");
            if (lang != null && lang != String.Empty)
            {
                reportLang = lang;
            }
        }

        public string GenerateReport(List<int> UserIds, List<int> GroupIds, List<int> Passages,
            DateTime FromTime, DateTime ToTime, List<int> EventCodes, int BetweenFromTime, int BetweenToTime,
            int FilterByListId, string outputPath)
        {
            Log(Message.REPORT_ENTRY, reportName, "Generate start", null);
            string FileName = String.Empty;
            StartDate = FromTime; StopDate = ToTime;

            reportHeaderTitle = TranslationManager.Translate("report_events","Events Report", reportLang);
            try
            {
                spreadsheetDoc = new ExcelFile();
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.Cells.Style.WrapText = true;
                // Scales printing so the sheet fits one page wide.
                workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Author] = "Example Reports";
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_events", "Events Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = SettingsRepository.GetValue("company_name", "");

                CreateHeader(workSheet);
                CreateFooter(workSheet);
                CreateTableHeader();

                #region search for Events

                // A positive list id replaces the UserIds argument with the user ids of that
                // list's members.
                if (FilterByListId > 0)
                {
                    UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
                }

                int Count = 0;
                // The query receives the date range, passages, groups, event codes and users as
                // given. The returned list is written in the order it comes back.
                List<HardwareEvent> hwdb = HardwareEventsRepository.FindEvents(
                    StartDate, StopDate, Passages, GroupIds,
                    EventCodes, UserIds, null, null,
                    ref Count, BetweenFromTime, BetweenToTime,
                    true, null, false, false,
                    0, 500000, null, "");

                AddHardwareEvents(hwdb);

                // SetWidth runs after AutoFit, so the fixed percentage width is what each column
                // keeps.
                for (int i = 0; i < columnPercentage.Length; i++)
                {
                    workSheet.Columns[i].AutoFit();
                    workSheet.Columns[i].SetWidth((200 * columnPercentage[i]), LengthUnit.Millimeter);
                }
                
                #endregion

                // The name uses year, month and a unique suffix, so every report gets its own name.
                FileName = "BlockerEventReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + Guid.NewGuid().ToString("N") + ".pdf";
                // A failed save is logged and the method returns null.
                try
                {
                    spreadsheetDoc.Save(Path.Combine(outputPath, FileName));
                }
                catch (Exception ex)
                {
                    Log(Message.REPORT_ERROR, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }

            }
            catch (Exception ex)
            {
                Log(Message.REPORT_ERROR, reportName, ex.Message, ex);
                // Null tells the caller that building the report failed; a failed save also
                // returns null.
                return null;
            }

            // Reached only after a successful save. Returns the bare file name, without
            // outputPath.
            return FileName;

        }

        /// <summary>
        /// creates the evenrs table headers
        /// </summary>
        public void CreateTableHeader()
        {
            // Writes the seven translated column titles on the current row, styles that row and
            // advances currentWsRow by one.
            int Row = currentWsRow;
            int Col = 0;

            //hard-coded header names
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), Row, Col++);
            WriteData(TranslationManager.Translate("blk_card", "Card", reportLang), Row, Col++);
            WriteData(TranslationManager.Translate("am_stat_passage", "Passage", reportLang), Row, Col++);
            WriteData(TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang), Row, Col++);
            WriteData(TranslationManager.Translate("mm_event", "Event", reportLang), Row, Col++);
            WriteData(TranslationManager.Translate("mm_button", "Button", reportLang), Row, Col++);
            WriteData(TranslationManager.Translate("takit_time_and_attendance", "Time Attendance", reportLang), Row, Col++);

            // The style covers as many columns as there are width shares.
            SetTableHeaderStyle(workSheet.Rows[Row], columnPercentage.Length);
            currentWsRow++;
        }

        /// <summary>
        /// Writes one styled row per event, starting at currentWsRow. Each row's seven cells hold
        /// user, card, passage, time, event name, button and notes.
        /// </summary>
        public void AddHardwareEvents(List<HardwareEvent> list)
        {
            int Row = currentWsRow;
            int Col = 0;

            foreach (HardwareEvent hwe in list)
            {
                Col = 0;
                
                string user = "";
                // The result is "Lastname Username", or only the username when the last name is
                // null or empty.
                user = string.IsNullOrEmpty(hwe.UserLastname) ? "" : hwe.UserLastname + " ";
                user += hwe.Username;
                // A positive ConfirmedByAdminId adds a second line with the administrator's last
                // name and name, joined without a space and followed by "  (A)". Nothing is added
                // if that administrator is not found.
                if (hwe.ConfirmedByAdminId > 0)
                {
                    var item = FentevoObjectCollection<Administrator>.GetIfSet(hwe.ConfirmedByAdminId);
                    if (item != null)
                        user += "\r" + item.Lastname + item.Name + "  (A)";
                }
                WriteData(user, Row, Col++);

                WriteData(hwe.UserTokenProtected, Row, Col++);
                WriteData(hwe.PlaceName, Row, Col++);
                WriteData(hwe.EventTime.ToString(), Row, Col++);
                WriteData(EventTypesRepository.GetEventNameFromCode(hwe.EventId, true), Row, Col++);
                WriteData(hwe.Button.ToString(), Row, Col++);
                // The last column needs no Col++ because Col resets on the next event.
                WriteData(hwe.Notes, Row, Col);

                SetTableDataStyle(workSheet.Rows[Row]);

                Row++;
            }
            // Leaves currentWsRow on the row after the last event. An empty list leaves it
            // unchanged.
            currentWsRow = Row;


        }

    }

}
