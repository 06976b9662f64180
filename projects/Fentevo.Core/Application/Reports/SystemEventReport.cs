/*
 * Produces a five-column system events spreadsheet listing passage, button, event, date/time and
 * user for hardware events matched by the caller's filters, then saves it and returns the file
 * name or null. GenerateReport prepares the sheet and PDF-specific styles, then writes the print
 * header and footer. It then calls CreateColumnHeaders and AddHardwareEvents, which share
 * currentWsRow so that data rows land below the heading row. An optional user list can replace the
 * given user ids before events are queried. For PDF output, columns are sized from
 * columnPercentage to the printable page width and fitted to one page across.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports
{
    public class SystemEventReport : ReportBase
    {
        /// <summary>
        /// Used as the source label on every log entry this report writes.
        /// </summary>
        private const string reportName = "SystemEventReport";
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        private string reportHeaderTitle;
        private DateTime StartDate;
        private DateTime StopDate;
        private List<KeypadButton> keypadButtons;

        /// <summary>
        /// Next free worksheet row; CreateColumnHeaders must run before AddHardwareEvents so the
        /// headings take row 0 and events start at row 1.
        /// </summary>
        private int currentWsRow = 0;
        /// <summary>
        /// Width in centimetres split among the columns for PDF output; GenerateReport replaces
        /// this default with the page width before it is used.
        /// </summary>
        private double maxTableWidth = 190;
        /// <summary>
        /// One share per column in the order Passage, Button, Event, Date/time, User; the shares
        /// sum to 1.0 and the array length sets how many columns are styled and sized.
        /// </summary>
        private double[] columnPercentage = { 0.4, 0.15, 0.15, 0.15, 0.15 }; //100%
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        private bool isPDF = false;

        public SystemEventReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        public string GenerateReport
            (
                List<int> UserIds, 
                List<int> Passages, 
                DateTime FromTime, 
                DateTime ToTime, 
                List<int> EventCodes, 
                int BetweenFromTime, 
                int BetweenToTime, 
                int FilterByListId, 
                string parameters, 
                FileFormat OutputFormat
            )
        {
            Log(Message.ReportGenerationStarted, reportName, "Generate start");
            this.exportFormat = OutputFormat;
            string outputFileName = string.Empty;
            this.StartDate = FromTime;
            this.StopDate = ToTime;
            this.reportHeaderTitle = TranslationManager.Translate("report_system_events", "System events report", reportLang);
            keypadButtons = new List<KeypadButton>();

            try
            {
                //Create worksheet and translate name
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;

                // Fetched once per report so AddHardwareEvents can look up translated button names
                // for each event without further queries.
                keypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(reportLang);

                // SPECIAL PROCESSING FOR PDF GENERATION
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    this.spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                    tableDataStyleEven.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    tableDataStyleOdd.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                }

                // PageWidth is converted from millimetres to centimetres, less 1 cm. For example
                // 210 gives 21 − 1 = 20 cm, which is split as 8 cm for Passage and 3 cm for each
                // other column.
                this.maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Millimeter, LengthUnit.Centimeter) - 1;

                //Create document builtin properties.
                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_system_events", "System events report", reportLang);
                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;


                if (pageOrientation == PageOrientation.Landscape) this.workSheet.PrintOptions.Portrait = false;

                //Report header
                CreateHeader();
                //Create footer
                CreateFooter();
                //Create table headers
                CreateColumnHeaders();


                // A positive list id discards the UserIds passed in and uses the members of that
                // user list instead; a list with no members gives an empty id list.
                if(FilterByListId > 0)
                {
                    UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm=>userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
                }

                int totalEvents = 0;
                // The literal arguments are passed through unchanged; totalEvents receives a count
                // by reference, and only the returned list is written to the sheet.
                List<HardwareEvent> eventRecords = HardwareEventsRepository.FindEvents(
                                                                            StartDate, 
                                                                            StopDate, 
                                                                            Passages, 
                                                                            EventCodes, 
                                                                            UserIds, 
                                                                            null, 
                                                                            null, 
                                                                            ref totalEvents, 
                                                                            BetweenFromTime, 
                                                                            BetweenToTime, 
                                                                            true, 
                                                                            null,
                                                                            false,
                                                                            0,
                                                                            500000
                                                                            );

                AddHardwareEvents(eventRecords);

                // SPECIAL PROCESSING FOR PDF GENERATION
                if (isPDF)
                {
                    // Each column is auto-fitted first and then set to its percentage of
                    // maxTableWidth, so the final width always comes from columnPercentage.
                    for (int i = 0; i < columnPercentage.Length;i++)
                    {
                        workSheet.Columns[i].AutoFit(); // To obtain the width
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter); // Set to the assigned size
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }


                //Create outputfile name
                outputFileName = "SystemEventReport_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    //save the file to outputdir
                    Save(outputFileName, OutputFormat);
                    Log(Message.ReportGenerationStarted, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    // Save failures and all earlier failures both end with a logged error and a
                    // null result.
                    Log(Message.ErrorGenerateReport, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }

            }
            catch(Exception ex)
            {
                Log(Message.ErrorGenerateReport, reportName, ex.Message, ex);
                return null;
            }


            return outputFileName;
        }

        /// <summary>
        /// Writes the five translated headings in the same column order AddHardwareEvents uses for
        /// data, then advances currentWsRow by one.
        /// </summary>
        public void CreateColumnHeaders()
        {
            int tableWSRow = currentWsRow;
            int tableWSCol = 0;



            //Passage
            WriteData(TranslationManager.Translate("am_stat_passage", "Passage", reportLang), tableWSRow, tableWSCol, 0);
            tableWSCol++;

            //Button
            WriteData(TranslationManager.Translate("mm_button", "Button", reportLang), tableWSRow, tableWSCol, 0);
            tableWSCol++;

            //Event
            WriteData(TranslationManager.Translate("mm_event", "Event", reportLang), tableWSRow, tableWSCol, 0);
            tableWSCol++;

            //Date
            WriteData(TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang), tableWSRow, tableWSCol, 0);
            tableWSCol++;

            //User
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), tableWSRow, tableWSCol, 0);
            tableWSCol++;

            // SPECIAL PROCESSING FOR PDF GENERATION
            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[tableWSRow], columnPercentage.Length);
            }

            currentWsRow++;
        }

        /// <summary>
        /// Writes one row per event starting at currentWsRow and leaves currentWsRow on the row
        /// after the last event; an empty list writes nothing and leaves it unchanged.
        /// </summary>
        public void AddHardwareEvents(List<HardwareEvent> list)
        {
            int tableWSRow = currentWsRow;
            int tableWSCol = 0;

            foreach (var hardwareEvent in list)
            {
                tableWSCol = 0;

                String userFullName = "";
                // The last name and a space come before the username only when a last name exists,
                // so "Smith jdoe" or just "jdoe".
                userFullName = ((!String.IsNullOrEmpty(hardwareEvent.UserLastname) ? (hardwareEvent.UserLastname + " ") : "")) + hardwareEvent.Username;

                // When an administrator confirmed the event and is found, their last name and name
                // are added after a carriage return and marked "(A)", so the cell shows two lines
                // when wrapped.
                if(hardwareEvent.ConfirmedByAdminId > 0)
                {
                    Administrator admin = FentevoObjectCollection<Administrator>.GetIfSet(hardwareEvent.ConfirmedByAdminId);
                    if (admin != null)
                        userFullName += $"\r{admin.Lastname} {admin.Name}  (A)";
                }


                //Passage
                WriteData(hardwareEvent.PlaceName, tableWSRow, tableWSCol, 0);
                tableWSCol++;

                //Button
                string buttonName = hardwareEvent.ButtonText;

                // The stored ButtonText is replaced only when regions are enabled, the event has a
                // positive button code and a translated button with that key code exists. For
                // example, code 3 shows as "[3] " followed by that button's text.
                if (CodeksConfigManager.EnableRegions && keypadButtons != null && hardwareEvent.Button > 0)
                {
                    // Find the button name based on the button code and the translated names
                    KeypadButton button = this.keypadButtons.FirstOrDefault(keypadButtons => keypadButtons.KeyCode == hardwareEvent.Button);
                    if (button != null)
                    {
                        buttonName = $"[{button.KeyCode}] {button.ButtonText}";
                    }
                }
                WriteData(buttonName, tableWSRow, tableWSCol , 0);
                tableWSCol++;

                //Event
                WriteData(hardwareEvent.EventName, tableWSRow, tableWSCol , 0);
                tableWSCol++;

                //Date
                WriteData(hardwareEvent.EventTime.ToString(), tableWSRow, tableWSCol , 0);
                tableWSCol++;

                //User
                WriteData(userFullName, tableWSRow, tableWSCol , 0);
                tableWSCol++;

                // SPECIAL PROCESSING FOR PDF GENERATION
                if (isPDF)
                {
                    SetRowDataStyle(workSheet.Rows[tableWSRow], columnPercentage.Length - 1);
                }

                tableWSRow++;
            }

            currentWsRow = tableWSRow;
        }
    }
}
