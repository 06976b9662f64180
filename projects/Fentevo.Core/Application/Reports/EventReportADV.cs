/*
 * Builds a spreadsheet or PDF listing of hardware events, one row per event in the order the event
 * query returns them. The constructor reads a setting to decide whether the personal ID column is
 * shown and adjusts the column width shares. GenerateReport lays out the sheet and writes the
 * header row through CreateTableHeader. It then resolves the user filter, queries the events and
 * passes them to AddHardwareEvents. Finally it sizes the columns for PDF, removes hidden columns
 * and saves. currentWsRow carries the next free row from the header into the data pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;



namespace Fentevo.Application.Reports
{
    public class EventReportADV : ReportBase
    {
        #region private members

        private const string reportName = "EventReport";
        private string reportHeaderTitle;
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger();
        const int defaultColWidth = 20;
        const int MAXTABLEWIDTH = 200;
        private int currentWsRow = 0;
        DateTime StartDate;
        DateTime StopDate;
        PageOrientation pageOrientation;
        FileFormat exportFormat;
        bool isPDF = false;
        bool showPersonalId;
        List<KeypadButton> keypadButtons;

        /// <summary>
        /// Width shares of the eight columns in header order; they add up to 1.00, and a share set
        /// to zero later removes its column from the sheet.
        /// </summary>
        readonly double[] columnPercentage = { 0.12, 0.07, 0.07, 0.21, 0.11, 0.10, 0.08, 0.24 };
        /// <summary>
        /// Index of the personal ID column in both columnPercentage and the header row.
        /// </summary>
        int columnPercentagePersonalIdIndex = 1;

        #endregion

        #region Constructor

        public EventReportADV(ReportCreatorInfo creatorInfo):base(creatorInfo)
        {
            // Personal IDs are shown only when the setting holds exactly "false"; a missing
            // setting defaults to "true", which hides them.
            showPersonalId = (SettingsRepository.GetSetting("NoPersonalIdOnReport", "true").Value == "false");

            if (!showPersonalId)
                columnPercentage[columnPercentagePersonalIdIndex] = 0;

            NormalizeColumnPercentages(columnPercentage);
        }
        #endregion

        #region Report Generation

        /// <summary>
        /// Returns the saved file name, or null when any step throws. The filters, parameters and
        /// reportLang are passed through to the event search as given.
        /// </summary>
        public string GenerateReport(List<int> UserIds, List<int> Passages, DateTime FromTime, DateTime ToTime, List<int> EventCodes,
                                     int BetweenFromTime, int BetweenToTime, int FilterByListId, string parameters, FileFormat OutputFormat)
        {
            Log(Message.Information, reportName, "Generate start");
            exportFormat = OutputFormat;
            var fileName = string.Empty;
            this.StartDate = FromTime;
            this.StopDate = ToTime;
            reportHeaderTitle = TranslationManager.Translate("report_events", "Events Report", reportLang);
            keypadButtons = new List<KeypadButton>();

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                isPDF = exportFormat.Equals(FileFormat.PDF);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_events", "Events Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                if (pageOrientation == PageOrientation.Landscape) workSheet.PrintOptions.Portrait = false;
                // The header row must come before the events, because AddHardwareEvents starts at
                // the row CreateTableHeader leaves in currentWsRow.
                CreateHeader();
                CreateFooter();
                CreateTableHeader();


                // Loaded before the rows are written, because AddHardwareEvents looks up button
                // captions in it.
                keypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(reportLang);

                // A chosen user list replaces UserIds entirely rather than adding to it.
                if(FilterByListId > 0)
                {
                    UserIds = FentevoObjectCollection<UserListMember>.GetAll()
                    .Where(userlm => userlm.UserListId == FilterByListId)
                    .Select(ulm => ulm.UserId)
                    .ToList();
                }

                int count = 0;
                List<HardwareEvent> list = HardwareEventsRepository.FindEvents(StartDate, StopDate, Passages, EventCodes, UserIds, null, null, ref count, BetweenFromTime, BetweenToTime, true, null, false, 0, 500000, null, parameters, reportLang);
                AddHardwareEvents(list);

                if (isPDF)
                {
                    for (var c = 0; c < columnPercentage.Length; c++)
                    {
                        // Each column gets its share of a 200 point table; for example, the
                        // passage column gets 0.21 × 200 = 42 points.
                        this.workSheet.Columns[c].SetWidth(MAXTABLEWIDTH * columnPercentage[c], LengthUnit.Point);
                    }
                    this.workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Columns whose share is near zero are removed in every format, not only PDF.
                // Walking from the last index down keeps the indexes still to be visited valid
                // after each removal.
                for (var c = columnPercentage.Length - 1; c >= 0; c--)
                {
                    if (columnPercentage[c] < 0.001)
                        this.workSheet.Columns.Remove(c);
                }

                fileName = "EventReport_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + "." + OutputFormat.ToString();
                try
                {
                    Save(fileName, OutputFormat);
                    Log(Message.Information, reportName, "Generation successfully finished");
                }
                catch (Exception e)
                {
                    Log(Message.Error, reportName, "Error saving report: " + e.Message, e);
                    return null;
                }
            }
            catch (Exception e)
            {
                Log(Message.Error, reportName, e.Message, e);
                return null;
            }

            pageOrientation = PageOrientation.Landscape;
            return fileName;

        }


        /// <summary>
        /// Creates the table header
        /// </summary>
        public void CreateTableHeader()
        {
            // Writes the eight labels in the same order as columnPercentage and the data rows. The
            // personal ID label is written even when hidden, because its column is removed later.
            int row = currentWsRow;
            int col = 0;

            base.WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("blk_card", "Card", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("am_stat_passage", "Passage", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("mm_event", "Event", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("mm_button", "Button", reportLang), row, col++, 0, null);
            base.WriteData(TranslationManager.Translate("takit_time_and_attendance", "Time Attendance", reportLang), row, col++, 0, null);

            if (isPDF)
            {
                base.SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }
            this.currentWsRow++;
        }

        public void AddHardwareEvents(List<HardwareEvent> list)
        {
            int row = currentWsRow;

            var col = 0;
            col = 0;
            foreach (var he in list)
            {
                // Columns are filled left to right; the last one, notes, is written without
                // advancing col.
                col = 0;
                string userInfo = "";
                userInfo = Utils.FormatEventUsername(he);

                // When an administrator confirmed the event, their last name and name follow on a
                // new line with an (A) mark; an admin id that resolves to nothing adds no text.
                if (he.ConfirmedByAdminId > 0)
                {
                    Administrator dealler = FentevoObjectCollection<Administrator>.GetIfSet(he.ConfirmedByAdminId);
                    if (dealler != null) userInfo += "\r" + dealler.Lastname + dealler.Name + "  (A)";
                }

                string personalID = string.Empty;
                // Looked up per event and only for events with a user; a user who is not found
                // gives an empty cell.
                if (showPersonalId && he.UserId > 0)
                    personalID = UsersRepository.GetUser(he.UserId)?.PersonalId ?? string.Empty;

                base.WriteData(userInfo, row, col++, 0, null);
                base.WriteData(personalID, row, col++, 0, null);
                base.WriteData(he.UserTokenProtected, row, col++, 0, null);
                base.WriteData(he.PlaceName, row, col++, 0, null);
                base.WriteData(he.EventTime.ToString(), row, col++, 0, null);
                base.WriteData(he.EventName, row, col++, 0, null);

                string buttonText = he.ButtonText;
                // With regions enabled, a keypad button matching the event's button code replaces
                // the stored caption with "[code] caption"; with no match, the event's own button
                // text stays.
                if (CodeksConfigManager.EnableRegions && keypadButtons != null)
                {
                    var kp = keypadButtons.FirstOrDefault(kb => kb.KeyCode == he.Button);
                    if (kp != null)
                    {
                        buttonText = "[" + kp.KeyCode.ToString() + "] " + kp.ButtonText;
                    }
                }
                base.WriteData(buttonText, row, col++, 0, null);

                base.WriteData(he.Notes, row, col, 0, null);

                if (isPDF)
                {
                    // Stripes alternate by absolute sheet row number, so the pattern starts from
                    // wherever the header left off.
                    if (row % 2 == 0)
                        workSheet.Rows[row].Style = tableDataStyleEven;
                    else
                        workSheet.Rows[row].Style = tableDataStyleOdd;

                    // Wrapping is set after the shared style is assigned, since that assignment
                    // replaces the row's whole style.
                    workSheet.Rows[row].Style.WrapText = true;
                }

                row++;
            }

            this.currentWsRow = row;
        }

        #endregion

    }
}
