/*
 * Builds a first/last event spreadsheet with GemBox. GenerateReport creates an ExcelFile and one
 * worksheet in the spreadsheetDoc and workSheet fields, then sets print options, document
 * properties, and the page header and footer. It next settles the user ids, loads first/last event
 * pairs from HardwareEventsRepository, writes them and saves the file in the report folder.
 * AddReportEventsData writes a column-header row and then one row per event pair, with
 * currentWsRow as the shared cursor for the next free worksheet row; writeEvent fills the
 * first-event and last-event column groups. Any exception is logged and the method returns null.
 * On success it returns the file name without its folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using gemboxspreadsheet = GemBox.Spreadsheet;

using System.IO;
using System.Security.AccessControl;

using Fentevo;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Reports
{
    //This class is first/last events report
    public class FirstLastReportADV : ReportBase
    {
        /// <summary>
        /// Source name passed to every Log call in this class.
        /// </summary>
        const string reportName = "FirstLastReport";
        string reportHeaderTitle;

        /// <summary>
        /// Worksheet row cursor. AddReportColumnHeaders writes at it and advances it, and
        /// AddReportEventsData leaves it on the first row after the data.
        /// </summary>
        private int currentWsRow = 0;
        private int currentWsColumn = 0;
        // data header
        int headerRows = 1; // in sheet (for header)
        int userDataCols = 9;
        int userDataRows = 4;
        // data row
        const int defaultColWidth = 20;

        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Overwritten from dateFrom and dateTo on each GenerateReport call.
        /// </summary>
        DateTime reportPeriodStart;
        DateTime reportPeriodEnd;

        /// <summary>
        /// GenerateReport reads this before assigning it. It is set to Landscape only at the end of
        /// a successful run, so the landscape branch applies only to a later call on the same
        /// instance.
        /// </summary>
        PageOrientation pageOrientation;
        FileFormat exportFormat;

        //ctor
        public FirstLastReportADV()
            : base()
        {
        }

        public FirstLastReportADV(string lang) : base(lang) { }


        //generate report for first/last events
        public string GenerateReport(List<int> userIds, List<int> placeIds, string companyName, DateTime dateFrom, DateTime dateTo, int timeFrom, int timeTo, int FilterByListId, FileFormat OutputFormat)
        {
            Log(Message.INFO, reportName, "Generate start");
            exportFormat = OutputFormat;

            string pathfilename = string.Empty;
            reportPeriodStart = dateFrom;
            reportPeriodEnd = dateTo;
            this.reportHeaderTitle = TranslationManager.Translate("report_first_last_events", "First / last event report", this.reportLang);
            this.userDataRows = 1;

            //prepare data for report
            List<FirstLastEvent> eventsForReport;


            try
            {
                //create document and add worksheet
                this.spreadsheetDoc = new gemboxspreadsheet.ExcelFile();
                this.workSheet = this.spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(this.reportLang));
                                
                this.workSheet.PrintOptions.PrintGridlines = true;
                this.spreadsheetDoc.DocumentProperties.BuiltIn[gemboxspreadsheet.BuiltInDocumentProperties.Author] = "Fentevo Codeks";
                this.spreadsheetDoc.DocumentProperties.BuiltIn[gemboxspreadsheet.BuiltInDocumentProperties.Subject] = TranslationManager.Translate("report_first_last_events", "First / last report", this.reportLang);
                // The company property comes from the company_name setting, with an empty string
                // as the default.
                this.spreadsheetDoc.DocumentProperties.BuiltIn[gemboxspreadsheet.BuiltInDocumentProperties.Company] = SettingsRepository.GetValue("company_name", string.Empty);
               
                // Clearing Portrait switches the printout to landscape; otherwise the worksheet
                // keeps its default orientation.
                if (this.pageOrientation == PageOrientation.Landscape)
                    this.workSheet.PrintOptions.Portrait = false;

                this.CreateHeader();
                this.CreateFooter();

                // A positive list id replaces the caller's userIds with the UserId of every member
                // of that user list; zero or a negative id keeps the ids as passed.
                if (FilterByListId > 0)
                {
                    userIds = UserListMember.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList<int>();
                }

                // Fills eventsForReport through the out parameter, using the date range, the time
                // bounds, the place ids and the possibly list-filtered user ids.
                HardwareEventsRepository.UsersFirstLastEvent(dateFrom, dateTo, placeIds, userIds, false, out eventsForReport, timeFrom, timeTo, 0, 10000);

                this.AddReportEventsData(eventsForReport);
                // The name uses year, month and a unique identifier, for example
                // FirstLastReport_2024_3_<id>.xlsx, so every run gets its own name.
                pathfilename = "FirstLastReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + Guid.NewGuid().ToString("N") + "." + OutputFormat.ToString();
                // The folder is used only to build the save path. Callers get back just
                // pathfilename, not the full path.
                string reportPath = JReport.GetReportPath();
                // A save failure is caught here with its own log text and returns null. Failures
                // earlier in the method reach the outer catch, which also returns null.
                try
                {
                    Save(System.IO.Path.Combine(reportPath, pathfilename), OutputFormat);
                    Log(Message.INFO, reportName, "Generation successfully finished");
            }
                catch (Exception e)
                {
                   Log(Message.EXCEPTION,reportName, "Error saving report: " + e.Message, e);
                   return null;
                }
            }
            catch (Exception e)
            {
                Log(Message.EXCEPTION, reportName, e.Message, e);
                return null;
            }

            this.pageOrientation = PageOrientation.Landscape;
            return pathfilename;
        }


        //method to create header
        private void CreateHeader()
        {
            // The first-page header text is copied to the default page, so every printed page
            // shows the same centered title.
            gemboxspreadsheet.SheetHeaderFooter hfWs = this.workSheet.HeadersFooters;

            hfWs.FirstPage.Header.CenterSection.Content = TranslationManager.Translate("ta_period_report", "Period Report", this.reportLang);

            hfWs.DefaultPage.Header = hfWs.FirstPage.Header;
        }


        //method to create footer
        private void CreateFooter()
        {
            gemboxspreadsheet.SheetHeaderFooter hfWs = this.workSheet.HeadersFooters;

            // Builds "Page n of m" in the right footer section from GemBox page-number and
            // page-count fields. As with the header, the default page reuses the first-page
            // footer.
            hfWs.FirstPage.Footer.RightSection.Append("Page ").Append(gemboxspreadsheet.HeaderFooterFieldType.PageNumber).Append(" of ").Append(gemboxspreadsheet.HeaderFooterFieldType.PageCount);
            hfWs.DefaultPage.Footer = hfWs.FirstPage.Footer;
        }
        

        //add column headers for events
        private void AddReportColumnHeaders()
        {
            // Writes ten titles left to right in columns 0–9 of the current row. Their order must
            // match the cells written per data row by AddReportEventsData and writeEvent.
            // Advancing the cursor afterwards makes the data start below the titles.
            int startRow = this.currentWsRow;
            int startColumn = 0;
            
            WriteData(TranslationManager.Translate("takit_day", "Day",this.reportLang), startRow, startColumn++, 0); 
            WriteData(TranslationManager.Translate("mm_date", "Date",this.reportLang), startRow, startColumn++, 0);
           
            WriteData(TranslationManager.Translate("mm_user", "User",this.reportLang), startRow, startColumn++, 0); 
            WriteData(TranslationManager.Translate("mm_department", "Department",this.reportLang), startRow, startColumn++, 0); 

            WriteData(TranslationManager.Translate("report_events_first", "First",this.reportLang), startRow, startColumn++, 0); 
            WriteData(TranslationManager.Translate("mm_event", "Code",this.reportLang), startRow, startColumn++, 0); 
            WriteData(TranslationManager.Translate("takit_location", "Location",this.reportLang), startRow, startColumn++, 0);

            WriteData(TranslationManager.Translate("report_events_last", "Last",this.reportLang), startRow, startColumn++, 0); 
            WriteData(TranslationManager.Translate("mm_event", "Code",this.reportLang), startRow, startColumn++, 0);
            WriteData(TranslationManager.Translate("takit_location", "Location",this.reportLang), startRow, startColumn++, 0);
            
            this.currentWsRow++;
}


        //add rows with first/last events
        private void AddReportEventsData(List<FirstLastEvent> eventList)
        {
            // The titles are written first in every case, so an empty event list still yields one
            // header row, and currentWsRow ends one row past it.
            this.AddReportColumnHeaders();

            int startRow = this.currentWsRow;
            int startColumn = 0;

            // Each FirstLastEvent fills one row: columns 0–1 hold day and date, 2–3 user and
            // department, 4–6 the first event and 7–9 the last event. With the titles at row 0,
            // item i lands on row i + 1.
            for (int i = 0, j = eventList.Count; i < j; i++)
            {

                DateTime evtDate = new DateTime();
                User user = null;


                // Day, date and user come from FirstEvent alone, so FirstEvent must be non-null
                // here, even though writeEvent accepts a missing event.
                evtDate = eventList[i].FirstEvent.EventTime;
                user = eventList[i].FirstEvent.User;

                WriteData(this.getDayName(evtDate), startRow, startColumn++, 0);
                WriteData(evtDate.ToShortDateString(), startRow, startColumn++, 0);
                
                // Two empty cells keep the user columns filled when there is no user, so the event
                // groups still start at column 4.
                if (user != null)
                {
                    WriteData(user.LastAndFirstName, startRow, startColumn++, 0);
                    WriteData(user.DepartmentName, startRow, startColumn++, 0);
                }
                 else
                {
                    WriteData(string.Empty, startRow, startColumn++, 0);
                    WriteData(string.Empty, startRow, startColumn++, 0);
                }

                writeEvent(eventList[i].FirstEvent, startRow, ref startColumn);
                writeEvent(eventList[i].LastEvent, startRow, ref startColumn);



                startRow++;
                startColumn = 0;
            }

            // Leaves the cursor on the first empty row after the data.
            this.currentWsRow = startRow;

        }


        // Get Day Name
        private string getDayName(DateTime date)
        {
            string dayOfWeek = "";
            // Maps the weekday to its translated name in the report language; the default branch
            // leaves the result empty.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    dayOfWeek = TranslationManager.Translate("mm_monday", "Monday", this.reportLang);
                    break;
                case DayOfWeek.Tuesday:
                    dayOfWeek = TranslationManager.Translate("mm_tuesday", "Tuesday", this.reportLang);
                    break;
                case DayOfWeek.Wednesday:
                    dayOfWeek = TranslationManager.Translate("mm_wednesday", "Wednesday", this.reportLang);
                    break;
                case DayOfWeek.Thursday:
                    dayOfWeek = TranslationManager.Translate("mm_thursday", "Thursday", this.reportLang);
                    break;
                case DayOfWeek.Friday:
                    dayOfWeek = TranslationManager.Translate("mm_friday", "Friday", this.reportLang);
                    break;
                case DayOfWeek.Saturday:
                    dayOfWeek = TranslationManager.Translate("mm_saturday", "Saturday", this.reportLang);
                    break;
                case DayOfWeek.Sunday:
                    dayOfWeek = TranslationManager.Translate("mm_sunday", "Sunday", this.reportLang);
                    break;
                default:
                    break;
            }



            return dayOfWeek;
        
        }

        // Write hardware event from list
        private void writeEvent(HardwareEvent evt, int row, ref int column)
        {
            // Advances column by exactly three through the ref parameter in both branches, writing
            // blanks when the event is null or its time is default(DateTime). That keeps the next
            // group aligned; for example, a call entered at column 4 leaves column at 7.
            if (evt != null && evt.EventTime != default(DateTime))
            {
                WriteData(evt.EventTime.ToLongTimeString(), row, column++, 0);                
                WriteData(evt.EventName, row, column++, 0);
                WriteData(evt.PlaceName, row, column++, 0);
            }
            else
            {
                WriteData(string.Empty, row, column++, 0);
                WriteData(string.Empty, row, column++, 0);
                WriteData(string.Empty, row, column++, 0);
            }
        }



    }
}
