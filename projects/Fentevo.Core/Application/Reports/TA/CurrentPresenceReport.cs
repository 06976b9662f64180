/*
 * Builds a presence list of the time-attendance users from a given list, grouped under department
 * headers. Each user row shows the name, the time of the last event if it happened today, and
 * today's exit permits and leave announcements. It can also show a custom field column, and it
 * always ends with an empty presence column. GenerateReport loads lookup lists according to
 * licenses, writes the column headers, then writes each department header followed by its user
 * rows. Pagination is done by hand: currentRowTopOffset sums the heights of the rows written,
 * hasSpaceFor checks the next row against maxRowTopOffset, and AddPageBreak resets the sum. When a
 * user row does not fit, the column headers and the department header are repeated on the new
 * page. For PDF only, the code adds styling and sets each column width as a fraction of the
 * printable width.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Fentevo.Application.Reports.TA
{
    public class CurrentPresenceReport : ReportBase
    {
        private const string reportName = "CurrentPresenceReport";
        /// <summary>
        /// Cursors for the next cell to write. Each row writer resets currentWsColumn to 0 before
        /// it starts.
        /// </summary>
        private int currentWsRow = 0;
        private int currentWsColumn = 0;
        private int previusRowTopOffset = 0;
        /// <summary>
        /// Total height of the rows written on the current page, read back from the worksheet rows.
        /// AddPageBreak sets it back to 0.
        /// </summary>
        private int currentRowTopOffset = 0;
        /// <summary>
        /// Page capacity in row height units. If every row is 255 high, 54 rows reach 13770; the
        /// 55th would bring the total to 14025, which is not below the limit, so it goes to the
        /// next page.
        /// </summary>
        private int maxRowTopOffset = 14025;

        /// <summary>
        /// Height budgeted for each line in a user's request cell.
        /// </summary>
        private int DATA_ROW_HEIGHT = 255;
        /// <summary>
        /// Kept in step with columnPercentage: both become six entries when the custom field is
        /// shown. The fractions add up to 1.0 in both layouts.
        /// </summary>
        private int numberOfColumns = 5;

        double[] columnPercentage = new double[] { 0.15, 0.15, 0.15, 0.45, 0.1 };

        private PageOrientation pageOrientation;
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger();

        const int LIGHTER_GRAY = 15132390;
        const int LIGHT_GRAY = 13158600;
        const int DARK_GRAY = 6579300;

        /// <summary>
        /// These lookup lists are filled only when the matching license is present. Without it they
        /// stay empty.
        /// </summary>
        List<KeypadButton> keypadButtons = new List<KeypadButton>();
        List<Statistic> absenceStatistics = new List<Statistic>();

        bool isPDF = false;
        string DepartmentTranslation = string.Empty;
        /// <summary>
        /// Reset for each department, so the first user row under every department header is left
        /// unshaded.
        /// </summary>
        bool IsOddUserRow = true;
        bool hasPermitsLicense = false;
        bool hasLeaveAnnounceLicense = false;
        bool ShowCustomField1 = false;
        string customFieldName = string.Empty;

        public CurrentPresenceReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
            // The value of this setting becomes the header label of the custom field column.
            customFieldName = SettingsRepository.GetValue("UserCustomField1", string.Empty);
        }

        public string GenerateReport(List<User> users, FileFormat OutputFormat, bool ShowCustomField)
        {
            Log(Message.RECRUIT, reportName, "Generate start");

            string FileName = String.Empty;
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    workSheet.Cells.Style.WrapText = true;
                }
                DepartmentTranslation = TranslationManager.Translate("mm_department", "Department", reportLang);
                // These two license checks decide whether permit lines and leave lines are
                // gathered for each user. Without either license, the request column stays empty.
                hasPermitsLicense = CodeksConfigManager.haveLicense(7, 3);
                hasLeaveAnnounceLicense = CodeksConfigManager.haveLicense(7, 2);

                if (hasPermitsLicense)
                {
                    keypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(reportLang);
                }
                if (hasLeaveAnnounceLicense)
                {
                    absenceStatistics = StatisticsRepository.GetAll().Where(s => s.isAbsent == true).ToList();
                }

                // Showing the custom field inserts a sixth column between the request column and
                // the presence column, and switches to the narrower fractions.
                if (ShowCustomField)
                {
                    ShowCustomField1 = true;
                    numberOfColumns++;
                    columnPercentage = new double[] { 0.13, 0.13, 0.13, 0.4, 0.11, 0.1 };
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ta_current_presence_report", "Current presence report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                if (pageOrientation == PageOrientation.LANDSCAPE) workSheet.PrintOptions.Portrait = false;

                CreateHeader();
                CreateFooter();

                CreateColumnHeaders();
                DateTime now = DateTime.Now;

                // Only departments that contain at least one of the given users are kept, sorted
                // by full name. The placeholder with Id 0 is added last and collects users whose
                // DepartmentId is 0 under an empty header.
                List<int> departmentIds = users.Select(usr => usr.DepartmentId).ToList();
                List<Department> departments = DepartmentsRepository.GetAll().Where(d => departmentIds.Contains(d.Id)).OrderBy(d => d.FullName).ToList();
                departments.Add(new Department { Id = 0, FullName = string.Empty, Name = string.Empty });

                foreach (Department d in departments)
                {
                    IsOddUserRow = true;
                    List<User> departmentUsers = users.Where(us => us.DepartmentId == d.Id).ToList();
                    // The header is written when the department has any users at all, even if none
                    // of them pass the IsTimeAttendance check below.
                    if (departmentUsers.Count > 0)
                    {
                        CreateDepartmentHeader(d);
                    }
                    foreach (User u in departmentUsers)
                    {
                        if (u.IsTimeAttendance)
                        {
                            AddUserDataToReport(u, now, d);
                        }
                    }
                }


                if (isPDF)
                {
                    // Set column width
                    double pageWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Inch, LengthUnit.Millimeter);
                    // Printable width is the page width minus the left and right margins, in
                    // millimetres. With 190 mm usable, for example, the 0.45 request column gets
                    // 85.5 mm.
                    pageWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Millimeter);
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(pageWidth * columnPercentage[i], LengthUnit.Millimeter);
                    }
                    // Scales the printout so the whole table fits one page wide.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }


                FileName = $"{reportName}_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + "." + OutputFormat.ToString();
                try
                {
                    Save(FileName, OutputFormat);
                    Log(Message.RECRUIT, reportName, $"Generation successfully finished");
                }
                catch (Exception exc)
                {
                    Log(Message.ERROR, reportName, $"Error saving report: {exc.Message}", exc);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(Message.ERROR, reportName, ex.Message, ex);
                return null;
            }
            return FileName;
        }

        private void CreateHeader()
        {
            SheetHeaderFooter headerFooter = workSheet.HeadersFooters;
            headerFooter.FirstPage.Header.CenterSection.Content = TranslationManager.Translate("ta_current_presence_report", "Current presence report", reportLang);
            // The first-page header is reused for every other page.
            headerFooter.DefaultPage.Header = headerFooter.FirstPage.Header;
        }

        private void CreateColumnHeaders()
        {
            currentWsColumn = 0;

            WriteData(TranslationManager.Translate("mm_last_name", "Last name", reportLang), currentWsRow, currentWsColumn++);
            WriteData(TranslationManager.Translate("mm_first_name", "First name", reportLang), currentWsRow, currentWsColumn++);
            WriteData(TranslationManager.Translate("ac_last_event", "Last event", reportLang), currentWsRow, currentWsColumn++);

            WriteData(TranslationManager.Translate("am_permit_leave_permit_announce", "Request for exit permit", reportLang), currentWsRow, currentWsColumn++);
            if (ShowCustomField1)
            {
                WriteData(customFieldName, currentWsRow, currentWsColumn++);
            }
            WriteData(TranslationManager.Translate("mm_presence", "Presence", reportLang), currentWsRow, currentWsColumn++);

            if (isPDF) SetTableHeaderStyle(workSheet.Rows[currentWsRow], numberOfColumns);

            // Column header rows count toward the page capacity like any other row.
            currentRowTopOffset += workSheet.Rows[currentWsRow].Height;
            currentWsRow++;
        }

        private void CreateDepartmentHeader(Department department)
        {
            currentWsColumn = 0;

            // A department header only needs room for one data row. Unlike the user row path, this
            // break does not repeat the column headers.
            if (!hasSpaceFor(DATA_ROW_HEIGHT))
            {
                AddPageBreak();
            }
            // The placeholder department has an empty FullName, so its header cell is left blank.
            string departmentStr = string.IsNullOrEmpty(department.FullName) ? string.Empty : DepartmentTranslation + ": " + department.FullName;
            WriteData(departmentStr, currentWsRow, currentWsColumn, 5);
            if (isPDF)
            {
                // The grey fill and bold font cover every column of the header row.
                CellStyle cellStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
                cellStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
                cellStyle.Font.Weight = ExcelFont.BoldWeight;
            }

            currentRowTopOffset += workSheet.Rows[currentWsRow].Height;
            currentWsRow++;
        }

        private void AddUserDataToReport(User u, DateTime now, Department d)
        {
            List<string> dataLines = new List<string>();
            int neededHeight;
            int i;

            currentWsColumn = 0;

            if (hasPermitsLicense)
            {
                // Only permits for today are listed. The button text is looked up by key code, and
                // an unmatched code leaves the text empty, e.g. " - (08:00 - 10:00)".
                List<Permit> permits = PermitsRepository.GetPermits(u.Id, now.Date, now.Date, true);
                if (permits != null && permits.Count > 0)
                {
                    foreach (Permit permit in permits)
                    {
                        KeypadButton button = keypadButtons.FirstOrDefault(kb => kb.KeyCode == permit.KeyCode);
                        dataLines.Add($"{button?.ButtonText} - ({permit.fromTime.ToString("HH:mm")} - {permit.toTime.ToString("HH:mm")})");
                    }
                }
            }
            if (hasLeaveAnnounceLicense)
            {
                List<LeaveAnnounce> leaves = LeaveAnnouncesRepository.GetLeaveAnnounces(u.Id, now.Date, now.Date);
                if (leaves != null && leaves.Count > 0)
                {
                    string paidLeaveName = TranslationManager.Translate("mm_leave", null, reportLang);
                    foreach (LeaveAnnounce announce in leaves)
                    {
                        // A StatisticId of 0 is listed as the translated leave name. Any other id
                        // is shown as "[Name] Description" of the matching absence statistic, or
                        // as the bare id if no loaded absent statistic matches.
                        if (announce.StatisticId == 0)
                        {
                            dataLines.Add(paidLeaveName);
                        }
                        else
                        {
                            var abs = absenceStatistics.FirstOrDefault(abs => abs.Id == announce.StatisticId);
                            if (abs == null)
                            {
                                dataLines.Add($"{announce.StatisticId}");
                            }
                            else
                                dataLines.Add($"[{abs.Name}] {abs.Description}");
                        }
                    }
                }
            }

            neededHeight = DATA_ROW_HEIGHT;
            // A single line fits in the default height. Three lines, for example, need 3 × 255 =
            // 765.
            if (dataLines.Count > 1) neededHeight = dataLines.Count * DATA_ROW_HEIGHT;

            // After a break, the column headers and the department header are written again before
            // the user. Their heights count toward the new page.
            if (!hasSpaceFor(neededHeight))
            {
                AddPageBreak();
                CreateColumnHeaders();
                CreateDepartmentHeader(d);
            }

            WriteData(u.Lastname, currentWsRow, currentWsColumn++);
            WriteData(u.Firstname, currentWsRow, currentWsColumn++);
            // The time is shown only for an event from today. The column still advances either
            // way, so the later cells stay aligned.
            if (u.LastEventTime.Date == now.Date)
            {
                WriteData(u.LastEventTime.ToString("HH:mm"), currentWsRow, currentWsColumn);
            }
            currentWsColumn++;

            // All request lines are joined with newlines into a single cell. For PDF, text
            // wrapping is switched on for all cells during setup.
            WriteData(string.Join(Environment.NewLine, dataLines), currentWsRow, currentWsColumn++);
            if (ShowCustomField1)
            {
                string cf1 = u.CustomField1 ?? string.Empty;
                WriteData(cf1, currentWsRow, currentWsColumn++);
            }

            if (isPDF)
            {
                CellStyle cellStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
                cellStyle.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromArgb(DARK_GRAY), LineStyle.Thin);
                if (dataLines.Count > 1)
                {
                    cellStyle.VerticalAlignment = VerticalAlignmentStyle.Top;
                }
                if (!IsOddUserRow)
                {
                    cellStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHTER_GRAY));
                }
                // Column 4 gets both inner and outer borders. In the five-column layout that is
                // Presence; in the six-column layout it is the custom field.
                cellStyle = workSheet.Rows[currentWsRow].Cells[4].Style;
                cellStyle.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Inside, SpreadsheetColor.FromArgb(DARK_GRAY), LineStyle.Thin);

                // The toggle runs only for PDF, since shading is applied only there.
                IsOddUserRow = !IsOddUserRow;
            }

            // Leaves an empty cell in the last column for presence.
            WriteData("", currentWsRow, currentWsColumn++);

            // Adds the row's actual worksheet height, which can differ from the neededHeight that
            // was checked.
            currentRowTopOffset += workSheet.Rows[currentWsRow].Height;
            currentWsRow++;
        }

        private bool hasSpaceFor(int neededHeight)
        {
            // The comparison is strict, so a row that would end exactly at the limit also triggers
            // a break.
            return currentRowTopOffset + neededHeight < maxRowTopOffset;
        }

        private void AddPageBreak()
        {
            // For PDF, the current row is shrunk to a 0.3 cm spacer and the cursor moves past it
            // before the base class inserts the break. The offset sums are reset in every format.
            if (isPDF)
            {
                workSheet.Rows[currentWsRow++].SetHeight(0.3, LengthUnit.Centimeter);
                AddPageBreak(currentWsRow);
            }
            previusRowTopOffset = currentRowTopOffset;
            currentRowTopOffset = 0;
        }
    }
}
