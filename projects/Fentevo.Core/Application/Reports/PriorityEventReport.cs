/*
 * Builds a priority events sheet from the hardware events that HardwareEventsRepository.FindEvents
 * returns for the given users, passages, event codes and time range, then saves it and returns the
 * file name. Each event gets one row with user, personal ID, card, passage, time, event,
 * confirmation time, confirming administrator and notes. GenerateReport sets up the sheet and
 * calls CreateTableHeader and AddHardwareEvents, which write from currentWsRow and advance it. It
 * then sizes and removes columns based on columnPercentage.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

using System;
using System.Collections.Generic;
using System.Linq;
using Message = Fentevo.FentevoLib.Logger.Message;
using Domain = Fentevo.Domain;

namespace Fentevo.Application.Reports
{
    public class PriorityEventReport : ReportBase
    {
        private const string reportName = "PriorityEventReport";
        private IMessageLog log = MessageLogFactory.GetMessageLogger(); // Logger
        private string reportHeaderTitle;
        private int currentWsRow = 0;
        /// <summary>
        /// Total table width in points for PDF output; each column gets this times its share.
        /// </summary>
        private const int MAXTABLEWIDTH = 200;
        private DateTime StartDate;
        private DateTime StopDate;
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        private List<Domain.KeypadButton> keypadButtons;
        private bool isPDF = false;
        /// <summary>
        /// Shares of the nine columns in heading order; index 1 is the personal ID. The constructor
        /// and PDF output change this array in place, and the change stays for the life of the
        /// instance.
        /// </summary>
        private readonly double[] columnPercentage = new double[] { .10, .07, .07, .12, .10, .10, .10, .10, .17 };
        private int columnPercentagePersonalIdIndex = 1;
        private bool showPersonalId;

        public PriorityEventReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
            // Any value other than exactly "false" hides the personal ID, and its share is zeroed
            // before normalizing.
            showPersonalId = SettingsRepository.GetSetting("NoPersonalIdOnReport", "true").Value == "false";

            if (!showPersonalId)
            {
                columnPercentage[columnPercentagePersonalIdIndex] = 0;
            }

            NormalizeColumnPercentages(columnPercentage);
        }

        /// <summary>
        /// A FilterByListId above 0 replaces any UserIds passed in with the members of that user
        /// list. Returns the file name, or null if building or saving the sheet throws.
        /// </summary>
        public string GenerateReport(List<int> UserIds, List<int> Passages, DateTime FromTime, DateTime ToTime, List<int> EventCodes,
            int BetweenFromTime, int BetweenToTime, int FilterByListId, string parameters, FileFormat OutputFormat)
        {
            Log(Message.ER_DataBind, reportName, "Generate start");
            exportFormat = OutputFormat;
            string result = String.Empty;

            StartDate = FromTime;
            StopDate = ToTime;

            reportHeaderTitle = TranslationManager.Translate("report_priority_events", "Priority Events Report", reportLang);

            keypadButtons = new List<Domain.KeypadButton>();

            try
            {


                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                // Set before CreateTableHeader and AddHardwareEvents run. Both use it: to style
                // rows, and to move the personal ID into the user cell only for PDF.
                isPDF = exportFormat.Equals(FileFormat.PDF);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_priority_events", "Priority Events Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // Landscape applies only when pageOrientation already holds it. The field is set
                // to Landscape at the end of a successful run, so later runs on the same instance
                // are landscape.
                if (pageOrientation == PageOrientation.Landscape)
                    workSheet.PrintOptions.Portrait = false;

                this.CreateHeader();
                this.CreateFooter();

                CreateTableHeader();

                keypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(reportLang);

                // A list Id above 0 replaces the passed UserIds with that list's member user Ids;
                // a list with no members gives an empty list.
                if (FilterByListId > 0)
                {
                    UserIds = FentevoObjectCollection<Domain.UserListMember>.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
                }

                int totalRows = 0;

                var list = HardwareEventsRepository.FindEvents(StartDate, StopDate, Passages, EventCodes, UserIds, null, null,
                    ref totalRows, BetweenFromTime, BetweenToTime, true, null, false, 0, 500000, null, parameters, reportLang, true);

                AddHardwareEvents(list);


                if (isPDF)
                {
                    // In PDF the personal ID already sits in the user cell. So its own share is
                    // zeroed whatever the setting, and the shares are normalized again before
                    // widths are set.
                    columnPercentage[columnPercentagePersonalIdIndex] = 0;
                    NormalizeColumnPercentages(columnPercentage);

                    //ponovno definišemo širinu ćelija
                    for (int i = 0; i < columnPercentage.Length; i++)
                        workSheet.Columns[i].SetWidth(MAXTABLEWIDTH * columnPercentage[i], LengthUnit.Point);

                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                //potrebno je maknuti kolone koje se nece printati


                for (int i = columnPercentage.Length - 1; i >= 0; i--)
                {
                    // Columns whose share is under 0.001 are removed. Walking from the last index
                    // down keeps the indexes of columns still to be checked unchanged. Example: in
                    // PDF, column 1 goes and Card moves from index 2 to 1.
                    if (columnPercentage[i] < 0.001)
                        workSheet.Columns.Remove(i);
                }

                result = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    Save(result, OutputFormat);
                    Log(Message.ER_DataBind, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.ER_DataBindingError, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(Message.ER_DataBindingError, reportName, ex.Message, ex);
                return null;
            }
            pageOrientation = PageOrientation.Landscape;
            return result;
        }

        /// <summary>
        /// Writes the nine translated headings left to right, in the same order AddHardwareEvents
        /// fills the cells, and moves the cursor down one.
        /// </summary>
        public void CreateTableHeader()
        {
            int row = currentWsRow;
            int col = 0;

            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), row, col++);
            WriteData(TranslationManager.Translate("blk_card", "Card", reportLang), row, col++);
            WriteData(TranslationManager.Translate("am_stat_passage", "Passage", reportLang), row, col++);
            WriteData(TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_event", "Event", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ac_event_confirmed_on", "Confirmed on", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ac_event_confirmed_by", "Confirmed by", reportLang), row, col++);
            WriteData(TranslationManager.Translate("am_fd_comment", "Comment", reportLang), row, col++);


            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }

            currentWsRow += 1;
        }

        /// <summary>
        /// Writes one row per event, starting at currentWsRow, with a local row counter that is
        /// stored back after the last event.
        /// </summary>
        public void AddHardwareEvents(List<Domain.HardwareEvent> list)
        {
            int row = currentWsRow;
            int col = 0;

            foreach (Domain.HardwareEvent hardwareEvent in list)
            {
                col = 0;



                string s = "";
                // The user cell is the last name and user name joined by a space, or just the user
                // name when the last name is null or empty.
                s = (string.IsNullOrEmpty(hardwareEvent.UserLastname) ? "" : hardwareEvent.UserLastname + " ") + hardwareEvent.Username;

                string personalId = string.Empty;
                if (showPersonalId)
                {
                    // The personal ID is looked up for each event only when shown and when the
                    // user Id is above 0; a user not found gives an empty string.
                    if (hardwareEvent.UserId > 0)
                    {
                        personalId = UsersRepository.GetUser(hardwareEvent.UserId)?.PersonalId ?? String.Empty;
                    }
                }

                // In PDF the personal ID is appended in parentheses, so "Lastname Name" with ID 42
                // becomes "Lastname Name (42)". The personal ID column is still written here and
                // removed later.
                if (isPDF && !string.IsNullOrEmpty(personalId))
                {
                    s = s + " (" + personalId + ")";
                }


                WriteData(s, row, col++);

                WriteData(personalId, row, col++);
                WriteData(hardwareEvent.UserTokenProtected, row, col++);
                WriteData(hardwareEvent.PlaceName, row, col++);
                WriteData(hardwareEvent.EventTime.ToString(), row, col++);
                WriteData(hardwareEvent.EventName, row, col++);
                // DateTime.MinValue converts to an OA date of 0.0, so an event with no
                // confirmation time gets an empty cell.
                if (hardwareEvent.ConfirmedOn.ToOADate() == 0.0)
                {
                    WriteData(String.Empty, row, col++);
                }
                else
                {
                    WriteData(hardwareEvent.ConfirmedOn.ToString(), row, col++);
                }
                s = String.Empty;
                // The confirming administrator is shown as last name and name. An Id of 0, or an
                // administrator that GetIfSet does not return, leaves the cell empty.
                if (hardwareEvent.ConfirmedByAdminId > 0)
                {
                    Domain.Administrator a = FentevoObjectCollection<Domain.Administrator>.GetIfSet(hardwareEvent.ConfirmedByAdminId);
                    if (a != null)
                        s = a.Lastname + " " + a.Name;
                }
                WriteData(s, row, col++);
                WriteData(hardwareEvent.Notes, row, col);


                //alternirajaca boja redova
                if (isPDF)
                {
                    // In PDF, rows alternate between the even and odd data styles by sheet row
                    // parity, and wrapping is turned on for the row.
                    if (row % 2 == 0)
                        workSheet.Rows[row].Style = tableDataStyleEven;
                    else
                        workSheet.Rows[row].Style = tableDataStyleOdd;
                    workSheet.Rows[row].Style.WrapText = true;
                }


                row += 1;
            }

            currentWsRow = row;
        }


    }
}
