/*
 * Builds a presence or assembly point sheet of the users that UsersRepository.GetPresentUsers
 * returns for a time range and a set of places, then saves it and returns the file name. Users are
 * grouped under one header row per place and sorted by department, then by last name.
 * GenerateReport picks the names from ReportType and sets up the sheet, plus wrapping, widths and
 * styles for PDF. CreateColumnHeaders, CreatePlaceHeader and AddPresentUser each write at the
 * shared currentWsRow and advance it. When PrintReport is true, the same writers also append a
 * fixed-width text copy to LinesToPrint.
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
    public class PresentUsersReport : ReportBase
    {
        /// <summary>
        /// Set by GenerateReport from ReportType and used in the log entries and the file name.
        /// </summary>
        private string reportName;
        private string reportHeaderTitle;
        private IMessageLog log = MessageLogFactory.GetMessageLogger(); // Logger
        private PageOrientation pageOrientation;
        private int currentWsRow = 0;
        /// <summary>
        /// Fixed column indexes. The personal ID column keeps index 2 even when hidden, so it stays
        /// in the sheet as an empty column.
        /// </summary>
        private int LASTNAME_COLUMN = 0;
        private int FIRSTNAME_COLUMN = 1;
        private int PERSONALID_COLUMN = 2;
        private int DEPARTMENT_COLUMN = 3;
        private int DATETIME_COLUMN = 4;
        private int numberOfColumns = 5;
        private FileFormat exportFormat;

        private double maxTableWidth;
        /// <summary>
        /// Width shares of the five columns in index order. They are used only for PDF output, as
        /// fractions of maxTableWidth.
        /// </summary>
        private double[] columnPercentage = new double[] { .18, .18, .16, .19, .25 };
        private bool isPDF = false;
        private bool showPersonalId;

        private const int LIGHT_GRAY = 0xC8C8C8;

        /// <summary>
        /// Text copy built only when printReport is set. Like UserNumber, it is never reset, so it
        /// keeps growing across calls on the same instance.
        /// </summary>
        private string LinesToPrint = String.Empty;
        private int UserNumber = 1;
        private bool printReport = false;


        public PresentUsersReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
            // Any setting value other than exactly "false", including the default "true", hides
            // the personal ID.
            showPersonalId = SettingsRepository.GetSetting("NoPersonalIdOnReport", "true").Value == "false";
            // The hidden column gets no width share before the shares are normalized.
            if (!showPersonalId) columnPercentage[PERSONALID_COLUMN] = 0;

            NormalizeColumnPercentages(columnPercentage);
        }

        public string GenerateReport(DateTime fromTime, DateTime toTime, List<int> placeIds, FileFormat OutputFormat, bool PrintReport, int ReportType)
        {
            // Only the types 3 and 129 set reportName and reportHeaderTitle. Any other value
            // leaves them as they were, which is null on a fresh instance.
            switch (ReportType)
            {
                case 3:  //Presence report
                    reportName = "PresentUsersReport";
                    reportHeaderTitle = TranslationManager.Translate("ta_presence_report", "Presence report", reportLang);
                    break;
                case 129: //Assembly point report
                    reportName = "AssemblyPointReport";
                    reportHeaderTitle = TranslationManager.Translate("ackit_report_assembly_point", "Assembly point report", reportLang);
                    break;
            }
                
            
            Log(Message.ER_DataBind, reportName, "Generate start");
            exportFormat = OutputFormat;
            printReport = PrintReport;

            string result = String.Empty;
            try
            {
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportHeaderTitle;
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));


                this.CreateHeader();
                this.CreateFooter();


                workSheet.PrintOptions.PrintGridlines = false;

                // PDF output turns on wrapping in the normal style and both data row styles, so
                // long values wrap inside the fixed column widths set near the end.
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                }

                // Landscape applies only when pageOrientation already holds it. A successful run
                // sets the field back to Portrait at the end.
                if (pageOrientation == PageOrientation.Landscape)
                    workSheet.PrintOptions.Portrait = false;


                // Read before any rows are written. The PDF column widths at the end are fractions
                // of this value, in millimetres.
                maxTableWidth = GetAvailableWidth();
                CreateColumnHeaders();

                List<Domain.PresentUser> users = UsersRepository.GetPresentUsers(fromTime, toTime, placeIds);

                // One header block is made per distinct PlaceId among the returned users, so a
                // place with no present users gets no block.
                List<int> places = users.Select(u => u.PlaceId).Distinct().ToList();

                if (places.Count > 0)
                {
                    foreach (var reportPlaceId in places)
                    {
                        CreatePlaceHeader(reportPlaceId);

                        var users_foldpId = users.Where(u => u.PlaceId == reportPlaceId).OrderBy(u => u.DepartmentName).ThenBy(u => u.Lastname).ToList();

                        foreach (Domain.PresentUser user in users_foldpId)
                        {
                            AddPresentUser(user);
                        }
                    }
                }
                

                if (isPDF)
                {
                    // Each column gets its share of maxTableWidth in millimetres; for example, a
                    // 0.25 share of 180 mm gives 45 mm. Fitting to one page wide keeps all columns
                    // within a single printed page width.
                    for (int i = 0; i < columnPercentage.Length; i++)
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Millimeter);

                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }




                // Save the document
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
            // Reached only after a successful save; both error paths return null before this
            // reset.
            pageOrientation = PageOrientation.Portrait;
            return result;
        }


        /// <summary>
        /// Writes the column headings on the current row and moves the cursor down one. The
        /// personal ID cell is left empty when that column is hidden.
        /// </summary>
        private void CreateColumnHeaders()
        {

            int row = currentWsRow;

            string LastnameHeader = TranslationManager.Translate("mm_last_name", "Last name", reportLang);
            string FirstnameHeader = TranslationManager.Translate("mm_first_name", "First name", reportLang);
            string PersonalIdHeader = TranslationManager.Translate("mm_personal_id", "Personal ID", reportLang);
            string DepartmentHeader = TranslationManager.Translate("mm_department", "Department", reportLang);
            string DateTimeHeader = TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang);


            WriteData(LastnameHeader, row, LASTNAME_COLUMN);
            WriteData(FirstnameHeader, row, FIRSTNAME_COLUMN);
            if (showPersonalId)
            {
                WriteData(PersonalIdHeader, row, PERSONALID_COLUMN);
            }
            WriteData(DepartmentHeader, row, DEPARTMENT_COLUMN);
            WriteData(DateTimeHeader, row, DATETIME_COLUMN);

            if (printReport)
            {
                string out_Report_Header = reportHeaderTitle + " - " + TranslationManager.Translate("mm_auto_report", "Automatic report", reportLang);
                // Text header: the title padded to 62 characters and the current time
                // right-aligned in 62, then a blank line. The column line follows; it has no
                // personal ID and starts with a four-space slot that the user numbers fill.
                LinesToPrint += out_Report_Header.PadRight(62) + DateTime.Now.ToString().PadLeft(62) + Environment.NewLine;
                LinesToPrint += Environment.NewLine;

                LinesToPrint += "    | " + LastnameHeader.PadRight(15) + "| " + FirstnameHeader.PadRight(15) + "| " + DepartmentHeader.PadRight(20) + "| " + DateTimeHeader.PadRight(18) + "| " + Environment.NewLine;
            }

            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }

            currentWsRow += 1;
        }

        /// <summary>
        /// Writes a row naming the place by its full name, prefixed with the translated word for
        /// location. When the full name is empty, an empty string is written. For PDF, the first
        /// numberOfColumns cells of the row get a light gray fill and a bold font.
        /// </summary>
        private void CreatePlaceHeader(int placeId)
        {

            string reportPlace = TranslationManager.Translate("mm_place", "Location", reportLang);
            Domain.Place p = PlacesRepository.GetPlace(placeId);
            string reportPlaceNameAndId = string.IsNullOrEmpty(p.GetFullName()) ? String.Empty : reportPlace + ": " + p.GetFullName();

            WriteData(reportPlaceNameAndId, currentWsRow, 0, numberOfColumns);

            if (printReport)
            {
                LinesToPrint += reportPlaceNameAndId + Environment.NewLine;
            }

            if (isPDF)
            {
                //promjeni stilove da je zagljavlje sivo
                //postavi odgovarajucu velicinu fonta i boju
                CellStyle style = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
                style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
                style.Font.Weight = ExcelFont.BoldWeight;
            }

            currentWsRow += 1;
        }


        /// <summary>
        /// Writes one user's row at the current row and advances the cursor. The event time goes to
        /// the sheet as dd.MM.yyyy HH:mm, and to the text copy in the culture's "g" format padded
        /// to 18.
        /// </summary>
        private void AddPresentUser(Domain.PresentUser user)
        {
            string department = user.DepartmentName;

            WriteData(user.Lastname, currentWsRow, LASTNAME_COLUMN);
            WriteData(user.Firstname, currentWsRow, FIRSTNAME_COLUMN);
            if (showPersonalId)
            {
                WriteData(user.PersonalId, currentWsRow, PERSONALID_COLUMN);
            }
            WriteData(department, currentWsRow, DEPARTMENT_COLUMN);
            WriteData(user.EventTime.ToString("dd.MM.yyyy HH:mm"), currentWsRow, DATETIME_COLUMN);


            if (printReport)
            {
                string outLastname = user.Lastname;
                // A name longer than 15 characters keeps only its last 15, so a 17-letter last
                // name loses its first two letters. Shorter names are padded with spaces to 15 so
                // the text columns line up; the department is handled the same way with 20.
                if (outLastname.Length > 15)
                    outLastname = outLastname.Substring(outLastname.Length - 15);
                else
                    outLastname = outLastname.PadRight(15);

                string outFirstname = user.Firstname;
                if (outFirstname.Length > 15)
                    outFirstname = outFirstname.Substring(outFirstname.Length - 15);
                else
                    outFirstname = outFirstname.PadRight(15);

                if (department.Length > 20)
                    department = department.Substring(department.Length - 20);
                else
                    department = department.PadRight(20);

                string outTime = user.EventTime.ToString("g").PadRight(18);

                // Text line: the running user number padded to 4, then the fixed-width fields,
                // separated by "| ".
                LinesToPrint += UserNumber.ToString().PadRight(4) + "| " + outLastname + "| " + outFirstname + "| " + department + "| " + outTime + Environment.NewLine;
                UserNumber++;
            }

            if (isPDF)
                SetRowDataStyle(workSheet.Rows[currentWsRow], columnPercentage.Length - 1);

            currentWsRow += 1;

        }


    }
}
