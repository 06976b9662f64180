/*
 * Builds a spreadsheet or PDF grid of absences for time-attendance users: one row per user, and
 * one column per day of the filtered period after three fixed columns. GenerateReport runs a fixed
 * sequence. Init stores the filters, chooses the display mode and loads users and absence data.
 * CreateColumnHeaders maps each date to a column, and CreateUserRows maps each user ID to a row.
 * The Add methods then place leave announces, presence announces, permits and absence worktimes
 * into cells through those two maps, so they must run after both. For xlsx output, styling and
 * column widths are applied last, and the workbook is saved under a time-stamped name.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Excel/pdf report about user absences, statitics (leave, keycodes, etc., but not presences) - customized Calendar report
    /// One row = one user
    /// Available columns:
    /// * user - username
    /// * department - department
    /// * leave days - total leave days
    /// Each other column presents a date (starting with filterFrom and ending with filterTo):
    /// * weekends are marked gray
    /// * holidays of the logged in user are marked light red
    /// </summary>
    public class AbsenceOverviewReport : ReportBase
    {
        private const string reportName = "AbsenceOverviewReport";

        /// <summary>
        /// Supplies the logged-in user, whose permissions limit the listed users and whose holidays
        /// shade the day columns.
        /// </summary>
        private Session session;

        /// <summary>
        /// Inclusive bounds of the report period; each day between them gets its own column.
        /// </summary>
        private DateTime filterFrom;
        private DateTime filterTo;
        /// <summary>
        /// When true, users with no announce, permit or absence worktime in the period are dropped
        /// from the rows.
        /// </summary>
        private bool onlyUsersWithAnnounces;
        private bool onlyConfirmedAnnounces;
        private FileFormat outputFormat;

        /// <summary>
        /// Written before each statistic text in a day cell: six spaces for xlsx, empty for other
        /// formats.
        /// </summary>
        private string statisticNamePrefix;
        /// <summary>
        /// If true, statistic names are written into the day cells and permits are shown
        /// If false, statistics are indicated only with icons
        /// </summary>
        private bool expandedDays;
        /// <summary>
        /// If true, then report indicates statistic with an icon in each day cell
        /// </summary>
        private bool showStatisticIcons;

        /// <summary>
        /// Captured once in Init and reused for the holiday and leave-day lookups and for the file
        /// name, so all three see the same moment.
        /// </summary>
        private DateTime reportCreationTime;
        /// <summary>
        /// Write cursor shared by the Create methods: each starts at globalRow and stores the next
        /// free row when done.
        /// </summary>
        private int globalRow;
        private int globalColumn;

        /// <summary>
        /// Deferred LINQ query, re-run wherever it is enumerated, including the
        /// onlyUsersWithAnnounces filter added at the end of Init.
        /// </summary>
        private IEnumerable<User> allowedUsers;
        private List<Holiday> loggedInUserHolidays;
        private IEnumerable<LeaveAnnounceInfo> leaveAnnounces;
        private IEnumerable<PresenceAnnounceInfo> presenceAnnounces;
        private IEnumerable<PermitInfo> permitAnnounces;
        private IEnumerable<Worktime> absenceWorktimes;

        /// <summary>
        /// (User ID, Day) = for absence **worktimes** tracks whether the cell (user, day) has already been filled,
        /// because we don't want to duplicate data with absence announces
        /// </summary>
        private HashSet<(int, DateTime)> absenceDays;

        /// <summary>
        /// key = Date (day, ex: 30.03.2025.), value = 0-based column index
        /// </summary>
        private Dictionary<DateTime, int> dateToColumnIndex = new Dictionary<DateTime, int>();
        /// <summary>
        /// Set in Init but not read by any method shown here.
        /// </summary>
        private int numberOfColumns;
        /// <summary>
        /// key = User ID, value = 0-based Excel ROW index
        /// </summary>
        private Dictionary<int,int> userIdToRowIndex = new Dictionary<int, int>();

        public AbsenceOverviewReport(Session session, ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
            this.session = session;
        }

        /// <summary>
        /// Must run first, because the other steps need the worksheet, the display flags and the
        /// loaded data collections it sets up. Users pass through the filters in this order: name
        /// filter, department filter, sort, then optionally the data-presence filter.
        /// </summary>
        private void Init(DateTime filterFrom, DateTime filterTo, bool onlyUsersWithAnnounces, bool onlyConfirmedAnnounces,
            string filterUser, string filterDepartment, string orderByColumn, bool descending,
            FileFormat outputFormat)
        {
            this.filterFrom = filterFrom;
            this.filterTo = filterTo;
            this.onlyUsersWithAnnounces = onlyUsersWithAnnounces;
            this.onlyConfirmedAnnounces = onlyConfirmedAnnounces;
            this.outputFormat = outputFormat;

            // Only xlsx output can switch to compact mode. For example, 1st to 7th gives TotalDays
            // 6, so days are expanded with names and permits, while 1st to 8th gives 7, so cells
            // show only icons. Other formats always expand and never add icons.
            if (outputFormat == FileFormat.xlsx)
            {
                statisticNamePrefix = "      ";
                showStatisticIcons = true;
                expandedDays = (filterTo - filterFrom).TotalDays <= 6;
            }
            else
            {
                statisticNamePrefix = "";
                showStatisticIcons = false;
                expandedDays = true;
            }

            // The sheet uses wrapped, top-aligned text so that long statistic descriptions grow
            // downward inside the narrow day columns.
            workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
            workSheet.PrintOptions.PrintGridlines = false;
            workSheet.PrintOptions.Portrait = false;
            spreadsheetDoc.Styles.Normal.WrapText = true; 
            spreadsheetDoc.Styles.Normal.VerticalAlignment = VerticalAlignmentStyle.Top;

            // Document properties
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("mm_absence_overview_report", "Absences report", reportLang);
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

            reportCreationTime = DateTime.Now;

            numberOfColumns = 2 + (int)(filterTo - filterFrom).TotalDays + 1;
            globalRow = 0;
            globalColumn = 0;

            // All allowed users
            allowedUsers = session.GetAllowedUsers(ObjectTypeEnum.User, ActionsEnum.View).FindAll(u => u.IsTimeAttendance);

            // Case-insensitive substring match on the combined last and first name; a blank or
            // whitespace filter leaves the list unchanged.
            if (!string.IsNullOrWhiteSpace(filterUser))
            {
                filterUser = filterUser.ToLower();
                allowedUsers = allowedUsers.Where(u => u.LastAndFirstName.ToLower().IndexOf(filterUser) > -1);
            }

            // A user whose department is not found yields null here, which ?? turns into false, so
            // that user is excluded whenever a department filter is given.
            if (!string.IsNullOrWhiteSpace(filterDepartment))
            {
                filterDepartment = filterDepartment.ToLower();
                allowedUsers = allowedUsers.Where(u => DepartmentsRepository.Get(u.DepartmentId)?.FullName.ToLower().Contains(filterDepartment) ?? false);
            }

            // Only "User" and "Department" are recognised; any other value keeps the order
            // returned by GetAllowedUsers.
            if (!string.IsNullOrWhiteSpace(orderByColumn))
            {
                switch (orderByColumn)
                {
                    case "User":
                        if (descending) allowedUsers = allowedUsers.OrderByDescending(u => u.LastAndFirstName); else allowedUsers = allowedUsers.OrderBy(u => u.LastAndFirstName);
                        break;
                    case "Department":
                        if (descending) allowedUsers = allowedUsers.OrderByDescending(u => DepartmentsRepository.Get(u.DepartmentId)?.FullName); else allowedUsers = allowedUsers.OrderBy(u => DepartmentsRepository.Get(u.DepartmentId)?.FullName);
                        break;
                }
            }

            // Get holidays of the logged in user that lay in our filtered period
            loggedInUserHolidays = HolidayRepository.GetForUser(session.User.Id, reportCreationTime.Date).FindAll(h => h.IsValid(filterFrom, filterTo));

            // For everything else, data about only filteret users matter
            List<int> allowedUsersIDs = allowedUsers.Select(u => u.Id).ToList();

            // The same negated confirmation flag goes to the three announce sources. Worktimes
            // take no such flag.
            leaveAnnounces = LeaveAnnouncesRepository.GetLeaveAnnounceInfos(allowedUsersIDs, filterFrom, filterTo, !onlyConfirmedAnnounces);
            presenceAnnounces = PresenceAnnounceRepository.GetPresenceAnnounceInfos(allowedUsersIDs, filterFrom, filterTo, !onlyConfirmedAnnounces);
            permitAnnounces = PermitsRepository.GetPermitInfos(allowedUsersIDs, filterFrom, filterTo, !onlyConfirmedAnnounces);
            // The ID list was built before the onlyUsersWithAnnounces filter, so data is fetched
            // for every user that passed the name and department filters.
            absenceWorktimes = WorktimesRepository.GetAbsenceDays(allowedUsersIDs, filterFrom, filterTo);

            // Built from every returned worktime, before AddWorktimeData discards those whose
            // statistic is neither absent nor a presence announce. A leave or presence announce is
            // therefore suppressed on any day that has such a worktime.
            absenceDays = new HashSet<(int, DateTime)>(absenceWorktimes.Select(w => (w.UserId, w.startDay)));

            // If only users with at least one row of data should appear in the report
            // Process most time consuming (extensive) filters last
            if (onlyUsersWithAnnounces)
            {
                // Each Any call scans a whole collection once per user, which is why this check is
                // placed after the cheaper filters.
                allowedUsers = allowedUsers.Where(u => leaveAnnounces.Any(la => la.UserId == u.Id) || presenceAnnounces.Any(pa => pa.UserId == u.Id) || permitAnnounces.Any(pa => pa.UserId == u.Id) || absenceWorktimes.Any(aw => aw.UserId == u.Id));
            }
        }

        /// <summary>
        /// Generates and saves the report
        /// </summary>
        /// <returns>Name of the generated report, otherwise null</returns>
        public string GenerateReport(DateTime filterFrom, DateTime filterTo, bool onlyUsersWithAnnounces,
            bool onlyConfirmedAnnounces, string filterUser, string filterDepartment, string orderByColumn, bool descending,
            FileFormat outputFormat)
        {
            // This local shadows the constant of the same name; log calls reach the constant
            // through the class name.
            string reportName = string.Empty;
            try
            {
                Init(filterFrom, filterTo, onlyUsersWithAnnounces, onlyConfirmedAnnounces, filterUser, filterDepartment, orderByColumn, descending, outputFormat);
                // The call order matters. Headers fill dateToColumnIndex and user rows fill
                // userIdToRowIndex, and every Add method below looks cells up in those maps.
                CreateHeader(filterFrom, filterTo);
                CreateFooter();
                CreateColumnHeaders();
                CreateUserRows();
                AddLeaveData();
                AddPresenceData();

                // Permits are written as text with clock times into a single day cell, so they
                // appear only in expanded mode.
                if (expandedDays) AddPermitData();

                AddWorktimeData();

                // Sizing
                // GemBox has a bug: it doesn't properly calculate actual used columns (Example: if the report has 7 columns and the region has a border - workSheet.CalculateMaxUsedColumns() will return 6 instead of 7)
                // That's why we are creating and additional (empty) column and then substract -1 from actual used columns in order to properly apply cell region border
                // Cannot set autofit for each column after the data has been entered since GemBox.Spreadsheet has done beating it for auto fitting more than two columns
                if (outputFormat == FileFormat.xlsx)
                {
                    // Layout work is done only for xlsx; the PDF path keeps default widths and
                    // styles.
                    var maxColumnIndex = workSheet.CalculateMaxUsedColumns();

                    // Styles the rows from 1 up to the last one written, leaving row 0 for
                    // SetTableHeaderStyle below.
                    for (int i = 1; i < globalRow; i++)
                        SetRowDataStyle(workSheet.Rows[i], maxColumnIndex - 1);

                    // Column sizing
                    double totalWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Point);
                    // The fixed columns take 10%, 14% and 6% of the printable width and the day
                    // columns share the remaining 70%. For example, a 7-day period gives each day
                    // 10% of the width.
                    double user = totalWidth * 0.1;
                    double department = totalWidth * 0.14;
                    double absenceDays = totalWidth * 0.06;
                    double intermediateDaysSum = ((filterTo - filterFrom).TotalDays + 1);
                    double intermediateDays = (totalWidth * 0.7) / intermediateDaysSum;

                    workSheet.Columns[0].SetWidth(user, LengthUnit.Point);
                    workSheet.Columns[1].SetWidth(department, LengthUnit.Point);
                    workSheet.Columns[2].SetWidth(absenceDays, LengthUnit.Point);

                    // Day columns start at index 3, after user, department and leave days. Each
                    // gets dotted grey side borders to separate days.
                    for (int i = 0; i < intermediateDaysSum; i++)
                    {
                        workSheet.Columns[i + 3].SetWidth(intermediateDays, LengthUnit.Point);
                        workSheet.Columns[i + 3].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(200, 200, 200), LineStyle.Dotted);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

                    SetTableHeaderStyle(workSheet.Rows[0], maxColumnIndex);
                }

                // For example, minute 5, second 7 and millisecond 42 become "05", "07" and "0042".
                // Year, month and day are not padded, and the hour does not appear.
                reportName = "AbsenceOverviewReport_" + reportCreationTime.Year.ToString() + "_" + reportCreationTime.Month.ToString() + "_" + reportCreationTime.Day.ToString() + "_" + reportCreationTime.Minute.ToString().PadLeft(2, '0') + reportCreationTime.Second.ToString().PadLeft(2, '0') + reportCreationTime.Millisecond.ToString().PadLeft(4, '0') + "." + outputFormat.ToString();
                // A save failure is only logged, so the name is still returned. Any exception
                // earlier in generation returns null instead.
                try
                {
                    Save(reportName, outputFormat);
                    Log(Message.FileCreated, AbsenceOverviewReport.reportName, "Generation successfully finished", null);
                }
                catch (Exception e)
                {
                    Log(Message.Error, AbsenceOverviewReport.reportName, "Error saving report: " + e.Message, e);
                }
            }
            catch (Exception ee)
            {
                Log(Message.Error, AbsenceOverviewReport.reportName, ee.Message, ee);
                return null;
            }

            return reportName;
        }

        /// <summary>
        /// Writes the header row at the current cursor. While doing so it records each date's
        /// column and shades whole columns, so the fills extend to every user row.
        /// </summary>
        private void CreateColumnHeaders()
        {
            var rowI = globalRow;
            var colI = globalColumn;

            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), rowI, colI++);
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), rowI, colI++);
            WriteData(TranslationManager.Translate("mm_leave_days", "Leave days", reportLang), rowI, colI++);

            // Intermediate columns for each day in filtered period
            for (DateTime d = new DateTime(filterFrom.Ticks); d <= filterTo; d = d.AddDays(1))
            {
                #region Header text
                string data;
                // Expanded headers take the first three letters of the translated weekday plus the
                // short date. Compact headers show only the day number, such as "30.".
                if (expandedDays) data = DateTimeUtils.GetDayOfWeekTranslated(d, reportLang).Substring(0, 3) + ". (" + d.ToShortDateString() + ")";
                else data = d.Day + ".";
                #endregion
                WriteData(data, rowI, colI);

                // Keys come from filterFrom's ticks stepped by whole days, so later lookups must
                // use dates aligned the same way.
                dateToColumnIndex.Add(d, colI);

                if (DateTimeUtils.IsWeekend(d))
                {
                    // Mark weekends gray
                    workSheet.Columns[colI].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(240, 240, 240));
                }

                // Marks logged in user holiday
                if (loggedInUserHolidays.Any(h => h.IsValid(d)))
                {
                    // Applied after the weekend fill, so a holiday that falls on a weekend shows
                    // the holiday colour.
                    workSheet.Columns[colI].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 240, 240));
                }

                colI++;
            }

            rowI++;
            globalRow = rowI;
        }

        /// <summary>
        /// Appends one row per user in the order of allowedUsers, which is when the deferred
        /// filters and sort actually run. It records the row index of each user ID.
        /// </summary>
        private void CreateUserRows()
        {
            // Loaded once for the logged-in user at the report's creation time, then matched to
            // each listed user by ID.
            var leaveUsers = TADailySumRepository.GetLeaveUsers(session.User.Id, ObjectTypeEnum.User, reportCreationTime);
            var rowI = globalRow;

            foreach (var user in allowedUsers)
            {
                #region Holidays
                    // If several entries match, the last one wins. The value is stored on the User
                    // object and written into the third column.
                    var leaveUser = leaveUsers.Where(l => l.UserId == user.Id).ToList();
                    foreach(var l in leaveUser)
                    { user.LeaveDays = l.LeaveDays; }
                #endregion
                var colI = globalColumn;

                WriteData(user.LastAndFirstName, rowI, colI++);
                var department = DepartmentsRepository.Get(user.DepartmentId);
                WriteData(department?.FullName ?? string.Empty, rowI, colI++);
                WriteData(user.LeaveDays, rowI, colI++);

                // Add throws on a duplicate key, so each user ID may appear only once in
                // allowedUsers.
                userIdToRowIndex.Add(user.Id, rowI);

                rowI++;
            }
            globalRow = rowI;
        }

        private void AddLeaveData()
        {
            foreach (LeaveAnnounceInfo announce in leaveAnnounces) // takes only active announces (negative rejected, positive valid) if provided filter !onlyConfirmedAnnounces
            {
                // Announces for users who were filtered out of the rows are skipped.
                if (!userIdToRowIndex.ContainsKey(announce.UserId)) continue;

                var statistic = StatisticsRepository.GetById(announce.StatisticId);
                if (statistic == null) continue;

                // Announces in any of these workflow states, or revoked, never reach the grid.
                if (announce.Status == AnnounceStatus.InReview || announce.Status == AnnounceStatus.PendingPaperwork || announce.Status == AnnounceStatus.CompletedWaitingCancellation || announce.Status == AnnounceStatus.CompletedWaitingConfirmation) continue;
                if (announce.Status == AnnounceStatus.Revoked) continue;

                // The final true argument lets a worktime absence already recorded for the same
                // user and day take precedence over this announce.
                WriteStatisticForPeriod(statistic, announce.UserId, announce.DateStart, announce.DateEnd, true);
            }
        }

        private void AddPresenceData()
        {
            foreach (PresenceAnnounceInfo announce in presenceAnnounces)
            {
                if (!userIdToRowIndex.ContainsKey(announce.UserId)) continue;

                var statistic = StatisticsRepository.GetById(announce.StatisticId);
                if (statistic == null) continue;

                WriteStatisticForPeriod(statistic, announce.UserId, announce.DateStart, announce.DateEnd, true);
            }
        }

        private void AddPermitData()
        {
            foreach (PermitInfo permitAnnounce in permitAnnounces)
            {
                if (!userIdToRowIndex.ContainsKey(permitAnnounce.UserId)) continue;

                // The translated button list is used to label the permit by its key code. When no
                // button matches, the bare key code is shown.
                List<KeypadButton> keypadButtons = TimetablesRepository.GetTranslatedKeypadButtons(reportLang);
                var button = keypadButtons.FirstOrDefault(kb => kb.KeyCode == permitAnnounce.KeyCode);
                string text = button != null ? $"[{permitAnnounce.KeyCode}] {button.ButtonText}" : permitAnnounce.KeyCode.ToString();
                // Only the clock times are shown, because the cell is chosen by the permit's start
                // date.
                text += $" ({permitAnnounce.DateStart.ToString("HH:mm")} - {permitAnnounce.DateEnd.ToString("HH:mm")})";
                WriteData(text, userIdToRowIndex[permitAnnounce.UserId], dateToColumnIndex[permitAnnounce.DateStart.Date]); // since we expand ONLY until 6 days, range is never > 1day
            }
        }

        /// <summary>
        /// Runs last. It passes false so its days are never skipped by absenceDays, the set built
        /// from these same worktimes.
        /// </summary>
        private void AddWorktimeData()
        {
            foreach (Worktime worktime in absenceWorktimes)
            {
                if (!userIdToRowIndex.ContainsKey(worktime.UserId)) continue;

                var statistic = StatisticsRepository.GetById(worktime.StatId);
                if (statistic == null) continue;
                // Only worktimes whose statistic is marked absent or a presence announce are
                // drawn.
                if (!statistic.isAbsent && !statistic.IsPresenceAnnounce) continue;

                // A worktime covers a single day, so from and to are both its startDay.
                WriteStatisticForPeriod(statistic, worktime.UserId, worktime.startDay, worktime.startDay, false);
            }
        }

        /// <summary>
        /// Marks each day from from to to in the user's row with the statistic's text (expanded
        /// mode) and/or its icon (xlsx). The row and column come from userIdToRowIndex and
        /// dateToColumnIndex.
        /// </summary>
        private void WriteStatisticForPeriod(Statistic statistic, int forUserId, DateTime from, DateTime to, bool isAbsence)
        {
            string StatisticIconPath = JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, statistic.IconName);
            // A missing icon file sets the path to null, which turns off icons for this statistic
            // but leaves the text.
            if (!File.Exists(StatisticIconPath)) StatisticIconPath = null;

            // The bounded dates feed the loop, and each day is used as a dateToColumnIndex key, so
            // they must stay inside the filtered period.
            from = DateTimeUtils.MaxOrDefault(from, filterFrom);
            to = DateTimeUtils.MinOrDefault(to, filterTo);

            for (; from <= to; from = from.AddDays(1))
            {
                // Skips days that already have an absence worktime for this user, so the same
                // absence is not drawn twice.
                if (isAbsence && absenceDays.Contains((forUserId, from))) continue;

                if (expandedDays)
                    WriteData(statisticNamePrefix + "[" + statistic.Name + "] " + statistic.Description, userIdToRowIndex[forUserId], dateToColumnIndex[from]);

                if (showStatisticIcons && StatisticIconPath != null)
                {
                    // The picture is anchored to the target cell by name at 11 by 11 pixels, then
                    // nudged down 2 and right 2 (expanded) or 5 (compact).
                    var vP = workSheet.Pictures.Add(StatisticIconPath, workSheet.Cells[userIdToRowIndex[forUserId], dateToColumnIndex[from]].Name, 11.0, 11.0, LengthUnit.Pixel);
                    vP.Position.Top += 2;
                    vP.Position.Left += expandedDays ? 2 : 5;
                }
            }
        }
    }
}
