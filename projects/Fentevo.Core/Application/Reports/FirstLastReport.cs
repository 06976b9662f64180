/*
 * Builds a spreadsheet report with one row per first/last event pair from
 * HardwareEventsRepository.UsersFirstLastEvent and saves it through the base class in the
 * requested format. GenerateReport sets up the worksheet, print options and document properties,
 * then writes the header row with CreateColumnHeaders and the data rows with CreateReportBody. The
 * two writers share currentWsRow as the next free row, so the header must be written first. isPDF
 * is set before any cell is written, and it decides wrapping, row styling and fixed column widths.
 * Any failure is logged and null is returned instead of a file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMapper;
using Fentevo.Application.Managers;
using GemBox.Spreadsheet;

namespace Fentevo.Application.Reports
{
    public class FirstLastReport : ReportBase
    {
        const string reportName = "FirstLastReport";
		string reportHeaderTitle;
        private DateTime StartDate = new DateTime();
        private DateTime StopDate = new DateTime();
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        private IMessageLog lm = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Next free worksheet row, shared by the header and body writers; each advances it past
        /// the rows it wrote.
        /// </summary>
        private int currentWsRow = 0;
        /// <summary>
        /// Usable table width in inches; GenerateReport replaces it with the page width before any
        /// column width is set.
        /// </summary>
        private double maxTableWidth = 250;
        /// <summary>
        /// Share of the table width for each of the ten columns, in the order CreateColumnHeaders
        /// writes them; the shares add up to 1.0, so e.g. a 7.5 inch table gives the first column
        /// 0.525 in and each location column 1.5 in.
        /// </summary>
        private double[] columnPercentage = new double[] { 0.07, 0.07, 0.13, 0.07, 0.05, 0.08, 0.2, 0.05, 0.08, 0.2 };
        /// <summary>
        /// Set once in GenerateReport and read by every writer to apply the PDF-only wrapping,
        /// styling and widths.
        /// </summary>
        private bool isPDF = false;

        public FirstLastReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        /// <summary>
        /// Returns the saved file name, or null when building or saving fails. When FilterByListId
        /// is above zero, the passed userIds are ignored and the members of that user list are used
        /// instead.
        /// </summary>
        public string GenerateReport(List<int> userIds,
            List<int> placeIds,
            string companyName, 
            DateTime FromTime, 
            DateTime ToTime, 
            int timeFrom,
            int timeTo,
            int FilterByListId,
            FileFormat OutputFormat)
        {
            Log(Message.JLS_REPORT_STARTED, reportName, "Generate start", null);
            exportFormat = OutputFormat;
            string fileName = string.Empty;
            StartDate = FromTime;
            StopDate = ToTime;

            reportHeaderTitle = TranslationManager.Translate("report_events", "Events Report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                // Wrapping is switched on before any cell is written so that long names and
                // locations wrap inside the fixed PDF column widths.
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                }

                workSheet.PrintOptions.Portrait = (pageOrientation == PageOrientation.Portrait);
                // PageWidth is in points, so it is converted to inches and one inch is taken off;
                // for a 612 point page this gives 8.5 - 1 = 7.5 in.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth,
                                                            LengthUnit.Point,
                                                            LengthUnit.Inch) - 1; // printer have reserved some space for printer margin

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_first_last_events", "First/last report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                CreateHeader();
                CreateFooter();

                // Must run before CreateReportBody, because it takes the row at currentWsRow and
                // moves the body one row down.
                CreateColumnHeaders();

                if (FilterByListId > 0)
                {
                    // Matches every UserListMember whose UserListId equals the filter and keeps
                    // only their UserIds; an unknown list yields an empty user list.
                    userIds = new List<int>(from userlm in FentevoObjectCollection<UserListMember>.GetAll()
                                            where userlm.UserListId == FilterByListId
                                            select userlm.UserId);
                }

                List<FirstLastEvent> firstLastEvents;
                HardwareEventsRepository.UsersFirstLastEvent(FromTime, ToTime, userIds, placeIds, false,
                                                              out firstLastEvents,  timeFrom, timeTo, 0, 10000);
                // Rows start at currentWsRow, directly under the header row.
                CreateReportBody(firstLastEvents);

                if (isPDF) // change to auto fit the content
                {
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        // The fixed width set here replaces the auto-fit width, so each PDF column
                        // ends up at its share of maxTableWidth.
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Inch);
                    }
                    // Scales printing so all ten columns fit on one page across.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Save Excel document.
                fileName = "FirstLastReport" + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                // A failed save is logged, and no file name is returned.
                try
                {
                    // The name's month is not zero-padded, e.g. month 3 gives "_3_", and the
                    // extension is the FileFormat enum name.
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
                // Errors from worksheet setup, data loading or writing end here, and the caller
                // gets null as well.
                return null;
            }
            return fileName;
        }

        /// <summary>
        /// Writes one row per entry in the list's order: day, date, user, department, then three
        /// cells for the first event and three for the last.
        /// </summary>
        private void CreateReportBody(List<FirstLastEvent> firstLastEvents)
        {
            int wsRow = currentWsRow;
            DateTime eventTime = new DateTime();
            User user= null;
            int wsCol = 0;
            foreach (FirstLastEvent firstLastEvent in firstLastEvents)
            {
                // These values are reset for each entry so that nothing from the previous row is
                // carried over.
                wsCol = 0; eventTime = new DateTime();  user = null;
                // The day and date come from the first event's time, and the user comes from the
                // first event.
                eventTime = firstLastEvent.FirstEvent.EventTime;
                user = firstLastEvent.FirstEvent.User;
                WriteData(getDayName(eventTime), wsRow, wsCol++); 
                WriteData(eventTime.ToShortDateString(), wsRow, wsCol++); 
                if (user != null)
                {
                    var department = DepartmentsRepository.GetName(user.DepartmentId);
                    WriteData(user.LastAndFirstName, wsRow, wsCol++);
                    WriteData(department, wsRow, wsCol++);
                }
                else
                {
                    // Without a user, both the name and department cells get "Unknown" so that the
                    // event cells stay in columns 4 to 9.
                    WriteData("Unknown", wsRow, wsCol++);
                    WriteData("Unknown", wsRow, wsCol++);
                }

                // writeEvent returns the next free column, so the first event fills columns 4 to 6
                // and the last event fills 7 to 9.
                wsCol = writeEvent(firstLastEvent.FirstEvent, wsRow, wsCol);
                wsCol = writeEvent(firstLastEvent.LastEvent, wsRow, wsCol);

                if (isPDF)
                {
                    SetRowDataStyle(workSheet.Rows[wsRow], columnPercentage.Length - 1);
                }
                wsRow++;
            }
            // Saves the row after the last written one, so later writers continue below the data.
            currentWsRow = wsRow;
        }

        /// <summary>
        /// Maps the weekday to its translated name in reportLang with an English fallback; a
        /// DateTime weekday is always one of the seven cases, so the empty default is not reached
        /// through this class.
        /// </summary>
        private string getDayName(DateTime date)
        {
            string dayName = "";
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    dayName = TranslationManager.Translate("mm_monday", "Monday", reportLang);
                    break;
                case DayOfWeek.Tuesday: 
                    dayName = TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang);
                    break;
                case DayOfWeek.Wednesday:
                    dayName = TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang);
                    break;
                case DayOfWeek.Thursday:
                    dayName = TranslationManager.Translate("mm_thursday", "Thursday", reportLang);
                    break;
                case DayOfWeek.Friday:
                    dayName = TranslationManager.Translate("mm_friday", "Friday", reportLang);
                    break;
                case DayOfWeek.Saturday:
                    dayName = TranslationManager.Translate("mm_saturday", "Saturday", reportLang);
                    break;
                case DayOfWeek.Sunday:
                    dayName = TranslationManager.Translate("mm_sunday", "Sunday", reportLang);
                    break;
                default:
                    break;
            }
            return dayName;
        }

        /// <summary>
        /// Always writes exactly three cells (long time, event name, place name) and returns
        /// coloffset + 3, so the columns stay aligned.
        /// </summary>
        private int writeEvent(HardwareEvent evt, int row, int coloffset)
        {
            // A null event or one with the default DateTime counts as no event and gets three
            // empty cells.
            if (evt != null && evt.EventTime != new DateTime())
            {
                DateTime dt = evt.EventTime; 
                WriteData(dt.ToLongTimeString(), row, coloffset++);
                WriteData(evt.EventName, row, coloffset++);
                WriteData(evt.PlaceName, row, coloffset++);
            }
            else
            {
                WriteData("", row, coloffset++);
                WriteData("", row, coloffset++);
                WriteData("", row, coloffset++);
            }
            return coloffset;
        }

        /// <summary>
        /// Writes the ten translated column titles in the same order as the data cells and
        /// columnPercentage; the two "Code" and "Location" pairs belong to the first and last
        /// events.
        /// </summary>
        private void CreateColumnHeaders()
        {
            int wsRow = currentWsRow;
            int coloffset = 0;
            WriteData(TranslationManager.Translate("blk_day", "Day", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("mm_date", "Date", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("report_events_first", "First", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("mm_event", "Code", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("takit_location", "Location", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("report_events_last", "Last", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("mm_event", "Code", reportLang), wsRow, coloffset++);
            WriteData(TranslationManager.Translate("takit_location", "Location", reportLang), wsRow, coloffset++);

            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[wsRow], columnPercentage.Length);
            }
            // Moves the shared row past the header so that CreateReportBody starts below it.
            currentWsRow++;
        }
    }
}
