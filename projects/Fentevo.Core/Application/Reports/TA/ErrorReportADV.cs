/*
 * Builds a time-and-attendance error report as a spreadsheet and saves it in the requested file
 * format. For each selected user it lists monthly saldo values, daily worktimes, period totals and
 * drive-route or public-transport problems that match the given error filters. GenerateReport sets
 * up the worksheet, header, footer and column headers, then calls GetErrorReportLines, which walks
 * the users and has AddUserDataToReport collect TAErrorReportLine entries into the shared
 * ErrorReportLines list. Only after collection are those entries written to cells, through addUser
 * for user header lines and createRow for data lines. The steps share mutable instance state: the
 * row cursor currentWsRow, the isPDF and printPersonalId flags, and the accumulated line list, so
 * collection has to follow the header rows and precede cell writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;

using GemBox.Spreadsheet;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Report that collects error lines per user and then renders them; the worksheet, document,
    /// styles, reportLang and helpers such as WriteData, Save and Log are used here without being
    /// declared, so they come from ReportBase.
    /// </summary>
    public class ErrorReportADV : ReportBase
    {
        /// <summary>
        /// Records which monthly saldo check a UserSaldo failed, so that the later switch in
        /// AddUserDataToReport knows which value to print and which label to show for it.
        /// </summary>
        private enum SaldoType
        {
            Overtime,
            Stimulation,
            Transfer,
            PeriodSaldo,
            Saldo,
            ConfirmedTA
        }

        /// <summary>
        /// Translated labels, filled once in the constructor in reportLang and reused for day
        /// names, month names, column headers and the description column of data lines.
        /// </summary>
        private string Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday,
                        January, February, March, April, May, June, July, August, September, October, November, December,
                        Absent, Sum, Overtime, Stimulation, Transfer, PeriodSaldo, Saldo, ConfirmedTA, Date, Start, End, Total, Error, DaySaldo, SaldoOnDay;

        private string reportHeaderTitle;

        private const int defaultColWidth = 20;
        /// <summary>
        /// Source tag passed to every Log call from this report.
        /// </summary>
        private const string reportName = "ErrorReport";

        private PageOrientation pageOrientation;
        private FileFormat exportFormat;

        /// <summary>
        /// Requested period as passed to GenerateReport; collection works from the separate
        /// fromTime and toTime arguments handed to GetErrorReportLines.
        /// </summary>
        private DateTime reportPeriodStart;
        private DateTime reportPeriodEnd;

        /// <summary>
        /// Read in GetErrorReportLines; when true, a page break is inserted at the current row
        /// cursor after each user has been collected.
        /// </summary>
        private bool addPageBreakAfterUser;
        /// <summary>
        /// Set only by GenerateReport for PDF output and never reset, so every later PDF-specific
        /// styling branch keys off it.
        /// </summary>
        private bool isPDF = false;

        /// <summary>
        /// Shared row cursor: advanced past the column header row, passed by reference into every
        /// TAErrorReportLine constructor, used for page breaks, and advanced again by createRow and
        /// addUser while rendering.
        /// </summary>
        private int currentWsRow = 0;
        /// <summary>
        /// Stays at zero here; it is only forwarded as the start column to AddUserDataToReport.
        /// </summary>
        private int currentWsColumn = 0;

        private int headerRows = 1;
        private int userDataCols = 9;
        private int userDataRows = 4;

        /// <summary>
        /// Width of columns of data, PDF fit the data to be on one x axis of the page
        /// total percentage is 1
        /// </summary>
        private double[] columnPercentage = new double[] { 0.15, 0.2, 0.2, 0.1, 0.1, 0.1, 0.15 };

        /// <summary>
        /// Turned on in GetErrorReportLines when the NoPersonalIdOnReport setting is false; it is
        /// never set back to false, so it stays on for the rest of this instance.
        /// </summary>
        private bool printPersonalId = false;

        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Accumulates user header lines and data lines across calls; nothing here clears it, so
        /// calling GetErrorReportLines twice on one instance appends a second set.
        /// </summary>
        private List<TAErrorReportLine> ErrorReportLines = new List<TAErrorReportLine>();

        /// <summary>
        /// Loads every label once, in the language selected by the base class through reportLang.
        /// </summary>
        public ErrorReportADV(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        {
            // Day names are cut to their first three characters; each translation must therefore
            // have at least three characters, or Substring throws ArgumentOutOfRangeException.
            Monday = TranslationManager.Translate("mm_monday", "Monday", reportLang).Substring(0, 3);
            Tuesday = TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang).Substring(0, 3);
            Wednesday = TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang).Substring(0, 3);
            Thursday = TranslationManager.Translate("mm_thursday", "Thursday", reportLang).Substring(0, 3);
            Friday = TranslationManager.Translate("mm_friday", "Friday", reportLang).Substring(0, 3);
            Saturday = TranslationManager.Translate("mm_saturday", "Saturday", reportLang).Substring(0, 3);
            Sunday = TranslationManager.Translate("mm_sunday", "Sunday", reportLang).Substring(0, 3);

            // Month names are kept in full and looked up by number in GetMonthName for the monthly
            // saldo lines.
            January = TranslationManager.Translate("mm_january", "January", reportLang);
            February = TranslationManager.Translate("mm_february", "February", reportLang);
            March = TranslationManager.Translate("mm_march", "March", reportLang);
            April = TranslationManager.Translate("mm_april", "April", reportLang);
            May = TranslationManager.Translate("mm_may", "May", reportLang);
            June = TranslationManager.Translate("mm_june", "June", reportLang);
            July = TranslationManager.Translate("mm_july", "July", reportLang);
            August = TranslationManager.Translate("mm_august", "August", reportLang);
            September = TranslationManager.Translate("mm_september", "September", reportLang);
            October = TranslationManager.Translate("mm_october", "October", reportLang);
            November = TranslationManager.Translate("mm_november", "November", reportLang);
            December = TranslationManager.Translate("mm_december", "December", reportLang);

            Absent = TranslationManager.Translate("mm_absent", "Absent", reportLang);
            Sum = TranslationManager.Translate("ta_sum", "Sum", reportLang);
            Overtime = TranslationManager.Translate("stat_overtime", "Overtime", reportLang);
            Stimulation = TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang);
            Transfer = TranslationManager.Translate("ta_transfer", "Transfer", reportLang);
            PeriodSaldo = TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang);
            Saldo = TranslationManager.Translate("ta_saldo", "Saldo", reportLang);
            // This label is shown in the description column for months found not to be approved,
            // which is why it is read from the unconfirmed key.
            ConfirmedTA = TranslationManager.Translate("ta_unconfirmed_TA", "Unconfirmed T&A", reportLang);
            Date = TranslationManager.Translate("mm_date", "Date", reportLang);
            Start = TranslationManager.Translate("mm_start", "Start", reportLang);
            End = TranslationManager.Translate("ta_end", "End", reportLang);
            Total = TranslationManager.Translate("ta_total", "Total", reportLang);
            Error = TranslationManager.Translate("mm_error", "Error", reportLang);
            DaySaldo = TranslationManager.Translate("ta_day_saldo", "Day saldo", reportLang);
            SaldoOnDay = TranslationManager.Translate("ta_saldo_on_day", "Saldo on day", reportLang);
        }

        /// <summary>
        /// Produces the report file and returns its name, or null when setup, collection or
        /// rendering throws; a failure inside Save is only logged and the generated name is still
        /// returned.
        /// </summary>
        public string GenerateReport(List<Domain.User> users, DateTime fromTime, DateTime toTime, ReportErrorFilters errorFilters, FileFormat OutputFormat, bool breakPageAfterUser)
        {
            Log(Message.Info, reportName, "Generate start");

            this.exportFormat = OutputFormat;
            string fileName = string.Empty;

            reportPeriodStart = fromTime;
            reportPeriodEnd = toTime;

            reportHeaderTitle = TranslationManager.Translate("mm_report", "Report", reportLang);
            // Only one row of user data is used in this layout.
            userDataRows = 1;
            addPageBreakAfterUser = breakPageAfterUser;

            pageOrientation = PageOrientation.Landscape;

            try
            {
                // Every cell written later goes to this single worksheet, named with the
                // translated word for report.
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;

                // For PDF output, text wrapping and centred data cells let long values fit inside
                // the fixed column widths that are set after rendering.
                if (OutputFormat == FileFormat.PDF)
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                    tableDataStyleEven.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    tableDataStyleOdd.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Category] = TranslationManager.Translate("mm_report", "Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // Header and footer go first, then the column header row at currentWsRow, which
                // starts at zero.
                CreateHeader();
                CreateFooter();

                CreateColumnHeaders();
                // Moves the cursor below the column header row, so the first collected line takes
                // the next row.
                currentWsRow++;
                
                // Fills ErrorReportLines; no cell is written during this call, only row numbers
                // are assigned.
                GetErrorReportLines(fromTime, toTime, users, errorFilters);

                // Lines with a positive UserId are user header lines and are redrawn from fresh
                // user data; data lines carry their own cell texts.
                foreach (TAErrorReportLine line in ErrorReportLines)
                {
                    if (line.UserId > 0)
                        addUser(line.Row, line.UserId);
                    else
                        createRow(line.Row, line.Column, line.Date, line.Start, line.End, line.Total, line.Error, line.DaySaldo, line.SaldoOnDay, line.ColorIndex);
                }

                // PDF only: spreads the seven columns across the printable width in the
                // proportions given by columnPercentage, whose values sum to 1.
                if (isPDF)
                {
                    // Printable width in points, page width minus left and right margins; with 720
                    // printable points, column 0 gets 0.15 × 720 = 108 and column 1 gets 0.2 × 720
                    // = 144.
                    double pageWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Inch, LengthUnit.Point);
                    pageWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Point);

                    for (int c = 0; c < columnPercentage.Length; c++)
                    {
                        // AutoFit is followed at once by SetWidth, so the width that remains is
                        // the proportional one.
                        workSheet.Columns[c].AutoFit();
                        workSheet.Columns[c].SetWidth(pageWidth * columnPercentage[c], LengthUnit.Point);
                    }

                    // Scales the sheet so that its full width prints on one page.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Name pattern is Report_<year>_<month>_<UTC milliseconds>.<format>; the month is
                // not zero-padded, so March gives 3, and the millisecond part keeps names from
                // colliding between runs.
                fileName = "Report_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + "." + OutputFormat.ToString();

                // Save has its own try block, so a save error is logged without the method
                // returning null.
                try
                {
                    Save(fileName, OutputFormat);
                    Log(Message.Info, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.Error, reportName, "Error saving report: " + ex.Message, ex);
                }
            }
            catch (Exception ex)
            {
                // Any failure before or during rendering is logged with the exception and the
                // method returns null instead of a file name.
                Log(Message.Error, reportName, ex.Message, ex);
                return null;
            }

            return fileName;
        }

        /// <summary>
        /// Writes the seven column titles into the row at currentWsRow, in the same left-to-right
        /// order that createRow fills data cells.
        /// </summary>
        private void CreateColumnHeaders()
        {
            int col = 0;
            WriteData(Date, currentWsRow, col++);
            WriteData(Start, currentWsRow, col++);
            WriteData(End, currentWsRow, col++);
            WriteData(Total, currentWsRow, col++);
            WriteData(DaySaldo, currentWsRow, col++);
            WriteData(SaldoOnDay, currentWsRow, col++);
            WriteData(Error, currentWsRow, col++);
            if (isPDF)
                SetTableHeaderStyle(workSheet.Rows[currentWsColumn], columnPercentage.Length);
        }

        /// <summary>
        /// Runs every enabled error check for one user over fromTime to toTime; if any check yields
        /// something, it appends a user header line followed by the matching data lines to
        /// ErrorReportLines. The row and column arguments are not read.
        /// </summary>
        private void AddUserDataToReport(Domain.User user, DateTime fromTime, DateTime toTime, ReportErrorFilters errorFilters, int row, int column)
        {
            // A null user adds nothing and leaves the row cursor unchanged.
            if (user == null)
                return;

            // One entry per failed check per month, so a month that fails both the overtime and
            // the saldo check appears twice.
            List<Tuple<SaldoType, Domain.TA.UserSaldo>> userSaldos = new List<Tuple<SaldoType, Domain.TA.UserSaldo>>();

            // Monthly saldo records are loaded only when at least one monthly check is enabled.
            if (errorFilters.IsOvertimeLess || errorFilters.IsOvertimeGreater ||
                errorFilters.IsStimulationLess || errorFilters.IsStimulationGreater ||
                errorFilters.IsTransferLess || errorFilters.IsTransferGreater ||
                errorFilters.IsSaldoLess || errorFilters.IsSaldoGreater ||
                errorFilters.IsConfirmedWorktime)
            {
                // Iterates month starts from the month of fromTime while they are earlier than the
                // last day of toTime's month; a range covering January to March visits January 1,
                // February 1 and March 1.
                DateTime firstDayOfMonth = DateTimeUtils.GetFirstDayOfMonth(fromTime);
                DateTime lastDayOfMonth = DateTimeUtils.GetLastDayOfMonth(toTime);

                for (DateTime date = firstDayOfMonth; date < lastDayOfMonth; date = date.AddMonths(1))
                {
                    // Months without a stored saldo record are skipped.
                    Domain.TA.UserSaldo userSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(user.Id, date.Year, date.Month);
                    if (userSaldo == null) continue;

                    // Hand-entered overtime, stimulation and transfer values take precedence over
                    // computed ones whenever their flag is set.
                    int overtime = userSaldo.isHandOvertime ? userSaldo.HandOvertime : userSaldo.Overtime;
                    int stimulation = userSaldo.isHandStimulation ? userSaldo.HandStimulation : userSaldo.Stimulation;
                    int transfer = userSaldo.isHandPlus ? userSaldo.HandPlus : userSaldo.Plus;
                    int periodSaldo = userSaldo.Saldo - transfer;
                    int periodSum = userSaldo.IntSum;
                    int saldo = userSaldo.Saldo;

                    // && binds tighter than ||, so each check reads as (less-flag and value below
                    // limit) or (greater-flag and value above limit); both limits are strict, so a
                    // value equal to a limit passes.
                    if (errorFilters.IsOvertimeLess && overtime < errorFilters.OvertimeLess
                        || (errorFilters.IsOvertimeGreater && overtime > errorFilters.OvertimeGreater))
                    {
                        userSaldos.Add(Tuple.Create(SaldoType.Overtime, userSaldo));
                    }

                    if (errorFilters.IsStimulationLess && stimulation < errorFilters.StimulationLess
                        || (errorFilters.IsStimulationGreater && stimulation > errorFilters.StimulationGreater))
                    {
                        userSaldos.Add(Tuple.Create(SaldoType.Stimulation, userSaldo));
                    }

                    if (errorFilters.IsTransferLess && transfer < errorFilters.TransferLess
                        || (errorFilters.IsTransferGreater && transfer > errorFilters.TransferGreater))
                    {
                        userSaldos.Add(Tuple.Create(SaldoType.Transfer, userSaldo));
                    }

                    if (errorFilters.IsSaldoLess && saldo < errorFilters.SaldoLess
                        || (errorFilters.IsSaldoGreater && saldo > errorFilters.SaldoGreater))
                    {
                        userSaldos.Add(Tuple.Create(SaldoType.Saldo, userSaldo));
                    }

                    // What counts as unapproved depends on the configured approval mode.
                    if (errorFilters.IsConfirmedWorktime)
                    {
                        if (TASettings.WorktimeApprovalType == PeriodModes.MONTHLY)
                        {
                            // Monthly mode: the month is flagged when no admin, no user and no
                            // approval date were recorded.
                            if (userSaldo.ApprovedByAdminId == 0 && userSaldo.ApprovedByUserId == 0 && userSaldo.ApprovalDate == DateTime.MinValue)
                            {
                                userSaldos.Add(Tuple.Create(SaldoType.ConfirmedTA, userSaldo));
                            }
                        }

                        // At-once mode: the record stored with month 0 is loaded instead and
                        // flagged when its approval date is earlier than toTime; because this runs
                        // inside the month loop, one such entry is added for every month visited.
                        if (TASettings.WorktimeApprovalType == PeriodModes.ATONCE)
                        {
                            userSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(user.Id, date.Year, 0);
                            if (userSaldo != null && userSaldo.ApprovalDate < toTime)
                                userSaldos.Add(Tuple.Create(SaldoType.ConfirmedTA, userSaldo));
                        }
                    }
                }
            }

            // Period checks store the value and its translated message; public-transport and route
            // checks store a date, a message and an extra text such as a place name.
            List<Tuple<int, string>> periodSaldos = new List<Tuple<int, string>>();
            List<Tuple<DateTime, string, string>> ptErrors = new List<Tuple<DateTime, string, string>>();

            List<Domain.TA.Worktime> userWorktimes = new List<Domain.TA.Worktime>();

            // The user's write lock is held while the navigator is built and all attendance, route
            // and worktime data is read; rendering of the collected values happens after the lock
            // is released.
            using (user.Locker.ObjectWriteLock())
            {
                // One navigator serves the attendance data, the drive-route lookups and the
                // worktime filter below, so all of them see the same range.
                TAWorktimesNavigator taNavigator = new TAWorktimesNavigator(user.Id, fromTime, toTime);
                UserAttendanceData userData = TAUtils.GetUserAttendanceData(user, fromTime, toTime, false, taNavigator);

                // Period saldo and period sum come from the attendance data for the whole range,
                // not from the monthly records; both comparisons are strict.
                if (errorFilters.IsPeriodSaldoLess ||
                    errorFilters.IsPeriodSaldoGreater ||
                    errorFilters.IsPeriodSumLess ||
                    errorFilters.IsPeriodSumGreater)
                {
                    int periodSaldo = userData.periodSaldo;
                    int periodSum = userData.periodSum;

                    if (errorFilters.IsPeriodSaldoLess && periodSaldo < errorFilters.PeriodSaldoLess)
                        periodSaldos.Add(Tuple.Create(periodSaldo, TranslationManager.Translate("ta_periodsaldosmaller", reportLang)));
                    if (errorFilters.IsPeriodSaldoGreater && periodSaldo > errorFilters.PeriodSaldoGreater)
                        periodSaldos.Add(Tuple.Create(periodSaldo, TranslationManager.Translate("ta_periodsaldobigger", reportLang)));
                    if (errorFilters.IsPeriodSumLess && periodSum < errorFilters.PeriodSumLess)
                        periodSaldos.Add(Tuple.Create(periodSum, TranslationManager.Translate("ta_periodsumsmaller", reportLang)));
                    if (errorFilters.IsPeriodSumGreater && periodSum > errorFilters.PeriodSumGreater)
                        periodSaldos.Add(Tuple.Create(periodSum, TranslationManager.Translate("ta_periodsumbigger", reportLang)));
                }

                // For each public-transport route set that starts before toTime, looks for a
                // receipt valid at the route's start.
                if (errorFilters.ExpiredPublicTransportReceipt)
                {
                    foreach (Domain.DriveRouteSet drs in taNavigator.DriveRoutesSets.Where(x => x.UsesPublicTransport && x.ValidFrom < toTime))
                    {
                        Domain.UserDocument receipt = taNavigator.GetValidDrivePeriodReceipt(drs.ValidFrom);
                        // A missing receipt is reported on fromTime; a receipt that expires before
                        // toTime is reported on its expiry date.
                        if (receipt == null)
                            ptErrors.Add(Tuple.Create(fromTime, TranslationManager.Translate("ta_missing_PT_receipt", reportLang), String.Empty));
                        else if (receipt.DocumentValidTo < toTime)
                            ptErrors.Add(Tuple.Create(receipt.DocumentValidTo, TranslationManager.Translate("ta_expired_PT_receipt", reportLang), String.Empty));
                    }
                }

                // Daily route sets that start strictly after fromTime and still wait for admin
                // approval each produce one line dated at their start.
                if (errorFilters.IsUnconfirmedDriveRoute)
                {
                    List<Domain.DriveRouteSet> DriveRouteSets = DriveRoutesRepository.GetDriveRoutesForUser(user.Id, DriveRouteTypes.DAILY)
                                .Where(drs => drs.ValidFrom > fromTime &&
                                              drs.RouteStatus == DriveRouteStatuses.PENDING_ADMIN_APPROVAL).ToList();

                    if (DriveRouteSets != null && DriveRouteSets.Count > 0)
                    {
                        foreach (Domain.DriveRouteSet driveRouteSet in DriveRouteSets)
                        {
                            ptErrors.Add(Tuple.Create(driveRouteSet.ValidFrom, TranslationManager.Translate("ta_unconfimed_drive_route", reportLang), String.Empty));
                        }
                    }
                }

                // For each daily worktime on a day covered by a drive route, checks that the route
                // has data for the entry place and for the exit place.
                if (errorFilters.NoRouteForEntryExit)
                {
                    if (taNavigator != null)
                    {
                        // All places are loaded once so that missing-route lines can show the
                        // place's full name; an unknown place id yields an empty name.
                        List<Domain.Place> places = PlacesRepository.All();

                        foreach (Domain.TA.Worktime w in taNavigator.GetWorktimes(Domain.TA.WorktimesRecordType.DAILY))
                        {
                            // Days without a drive route are not checked.
                            Domain.DriveRouteSet driveRoute = taNavigator.GetDriveRoute(w.startDay);

                            if (driveRoute != null)
                            {
                                // Only a recorded entry with a positive place id is checked; exits
                                // follow the same rule below.
                                if (w.InTime != DateTime.MinValue && w.EventInPlaceId > 0)
                                {
                                    Domain.DriveRouteData driveRouteData = taNavigator.GetDriveRouteDataIn(driveRoute.Id, w.EventInPlaceId);

                                    if (driveRouteData == null)
                                    {
                                        string entryLocation = places?.FirstOrDefault(pl => pl.Id == w.EventInPlaceId)?.GetFullName() ?? String.Empty;

                                        ptErrors.Add(Tuple.Create(w.InTime, TranslationManager.Translate("ta_no_drive_route_for_entry_location", "", reportLang), entryLocation));
                                    }
                                }

                                if (w.OutTime != DateTime.MinValue && w.EventOutPlaceId > 0)
                                {
                                    Domain.DriveRouteData driveRouteData = taNavigator.GetDriveRouteDataOut(driveRoute.Id, w.EventOutPlaceId);

                                    if (driveRouteData == null)
                                    {
                                        string exitLocation = places?.FirstOrDefault(pl => pl.Id == w.EventOutPlaceId)?.GetFullName() ?? String.Empty;

                                        ptErrors.Add(Tuple.Create(w.OutTime, TranslationManager.Translate("ta_no_drive_route_for_exit_location", "", reportLang), exitLocation));
                                    }
                                }
                            }
                        }
                    }
                }

                // Worktimes that match the day-level filters, possibly with merged day records
                // added; see GetFilteredWorktimesByUserId.
                userWorktimes = GetFilteredWorktimesByUserId(user.Id, fromTime, toTime, errorFilters, taNavigator);
            }

            // Nothing at all is added for a user with no findings, not even the header line.
            if (userSaldos.Count > 0 || userWorktimes.Count > 0 || periodSaldos.Count > 0 || ptErrors.Count > 0)
            {
                // Placeholder texts; the saldo loop below never assigns saldoOnDay or error, so
                // monthly saldo lines keep "--:--" in those two fields.
                string date = String.Empty;
                string start = "--:--";
                string end = "--:--";
                string total = "--:--";
                string daySaldo = Absent;
                string saldoOnDay = "--:--";
                string error = "--:--";

                // Passed by reference to every data line of this user and restarted at zero for
                // each user.
                int i = 0;

                // Header line with UserId set; its texts are stored here, but rendering rebuilds
                // the header from the user record through addUser.
                ErrorReportLines.Add(new TAErrorReportLine(ref currentWsRow, user.Id)
                {
                    Date = TranslationManager.Translate("mm_user", "User", reportLang) + ": ",
                    Start = user.LastAndFirstName,
                    End = DepartmentsRepository.GetName(user.DepartmentId),

                    Total = TranslationManager.Translate("blk_card", "Card", reportLang) + ": ",
                    DaySaldo = user.Card,

                    SaldoOnDay = (printPersonalId ? TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang) + ": " : String.Empty),
                    Error = (printPersonalId ? user.PersonalId : String.Empty)
                });

                foreach (var worktimeSaldo in userSaldos)
                {
                    SaldoType saldoType = worktimeSaldo.Item1;
                    Domain.TA.UserSaldo userSaldo = worktimeSaldo.Item2;

                    // Monthly lines show month name and year, with the requested period as start
                    // and end.
                    date = GetMonthName(userSaldo.Month) + ' ' + userSaldo.ForYear;
                    start = fromTime.ToShortDateString();
                    end = toTime.ToShortDateString();
                    int overtime = userSaldo.isHandOvertime ? userSaldo.HandOvertime : userSaldo.Overtime;
                    int stimulation = userSaldo.isHandStimulation ? userSaldo.HandStimulation : userSaldo.Stimulation;
                    int transfer = userSaldo.isHandPlus ? userSaldo.HandPlus : userSaldo.Plus;
                    int periodSaldo = userSaldo.Saldo - transfer;
                    int periodSum = userSaldo.IntSum;
                    int saldo = userSaldo.Saldo;

                    switch (saldoType)
                    {
                        case SaldoType.Overtime:
                            total = DateTimeUtils.FormatTime(overtime);
                            daySaldo = Overtime;
                            break;
                        case SaldoType.Stimulation:
                            total = DateTimeUtils.FormatTime(stimulation);
                            daySaldo = Stimulation;
                            break;
                        case SaldoType.Transfer:
                            total = DateTimeUtils.FormatTime(transfer);
                            daySaldo = Transfer;
                            break;
                        case SaldoType.PeriodSaldo:
                            total = DateTimeUtils.FormatTime(periodSaldo);
                            daySaldo = PeriodSaldo;
                            break;
                        case SaldoType.Saldo:
                            total = DateTimeUtils.FormatTime(saldo);
                            daySaldo = Saldo;
                            break;
                        // Unapproved lines show only the approval date in the end field; the date,
                        // start and total fields are cleared.
                        case SaldoType.ConfirmedTA:
                            total = "";
                            date = String.Empty;
                            start = String.Empty;
                            end = userSaldo.ApprovalDate.ToShortDateString();
                            daySaldo = ConfirmedTA;
                            break;
                    }

                    ErrorReportLines.Add(new TAErrorReportLine(ref currentWsRow, 0,
                        date, start, end, total, daySaldo, saldoOnDay, error, fromTime, ref i));
                }


                // Sort per day: Id 0 before other ids, DAILY records before other kinds,
                // non-requests before requests, records with an entry time before those without,
                // then by entry time and exit time; false sorts before true.
                foreach (Domain.TA.Worktime worktime in userWorktimes
                    .OrderBy(w => w.startDay)
                    .ThenBy(w => w.Id > 0)
                    .ThenBy(w => w.master != Domain.TA.WorktimesRecordType.DAILY)
                    .ThenBy(w => w.master == Domain.TA.WorktimesRecordType.REQUEST)
                    .ThenBy(w => w.InTime == DateTime.MinValue)
                    .ThenBy(w => w.InTime)
                    .ThenBy(w => w.OutTime))
                {
                    date = GetDayOfWeek(worktime.startDay.DayOfWeek) + " " + worktime.startDay.Date.ToShortDateString();
                    start = "--:--";
                    end = "--:--";
                    total = "--:--";
                    // Id 0 rows are labelled with the sum label, others as absent, unless a
                    // statistic description replaces the label below.
                    daySaldo = worktime.Id == 0 ? Sum : Absent;
                    // saldoOnDay receives the day balance DayTotal minus WorkObligation, and error
                    // receives the worktime's own SaldoOnDay.
                    saldoOnDay = DateTimeUtils.FormatTime(worktime.DayTotal - worktime.WorkObligation);
                    error = DateTimeUtils.FormatTime(worktime.SaldoOnDay);

                    // A not-present record with no time worked keeps the "--:--" placeholders for
                    // start, end and total.
                    if (worktime.sumtime == 0 && worktime.StatId == TASettings.StatisticNotPresent.Id)
                    {
                        ErrorReportLines.Add(new TAErrorReportLine(ref currentWsRow, 0,
                                            date, start, end, total, daySaldo, saldoOnDay, error, worktime.startDay, ref i));
                    }
                    else
                    {
                        // A leading "*" marks an edited time; when the shown time differs from the
                        // recorded event time, the event time follows in parentheses as " (*<event
                        // time>)".
                        if (worktime.InTime > DateTime.MinValue)
                        {
                            start = (worktime.InChanged ? "*" : String.Empty);
                            start += DateTimeUtils.FormatTime(worktime.InTime) + " " + worktime.InTimeText;
                            if (worktime.InTime != worktime.EventInTime)
                            {
                                start += " (*" + DateTimeUtils.FormatTime(worktime.EventInTime) + ")";
                            }
                        }
                        // Total is filled only when an exit exists; a record with an entry and no
                        // exit keeps "--:--" as its total.
                        if (worktime.OutTime > DateTime.MinValue)
                        {
                            end = (worktime.OutChanged ? "*" : String.Empty);
                            end += DateTimeUtils.FormatTime(worktime.OutTime) + " " + worktime.OutTimeText;
                            if (worktime.OutTime != worktime.EventOutTime)
                            {
                                end += " (*" + DateTimeUtils.FormatTime(worktime.EventOutTime) + ")";
                            }
                            total = DateTimeUtils.FormatTime(worktime.sumtime);
                        }

                        // The statistic's description replaces the label when the statistic
                        // exists.
                        Domain.Statistic statistic = StatisticsRepository.GetById(worktime.StatId);
                        if (statistic != null) { daySaldo = statistic.Description; }

                        ErrorReportLines.Add(new TAErrorReportLine(ref currentWsRow, 0,
                                            date, start, end, total, daySaldo, saldoOnDay, error, worktime.startDay, ref i));
                    }
                }

                // Period findings show the whole requested range and the measured value, with the
                // remaining fields empty.
                foreach (Tuple<int, string> tuple in periodSaldos)
                {
                    date = String.Empty;
                    start = fromTime.ToShortDateString();
                    end = toTime.ToShortDateString();
                    total = DateTimeUtils.FormatTime(tuple.Item1);
                    daySaldo = tuple.Item2;
                    saldoOnDay = string.Empty;
                    error = String.Empty;

                    ErrorReportLines.Add(new TAErrorReportLine(ref currentWsRow, 0,
                                        date, start, end, total, daySaldo, saldoOnDay, error, DateTime.MinValue, ref i));
                }

                // Route and receipt findings show only their date, their message and the optional
                // place name.
                foreach (Tuple<DateTime, string, string> ptError in ptErrors)
                {
                    date = ptError.Item1.ToShortDateString();
                    start = String.Empty;
                    end = String.Empty;
                    total = String.Empty;
                    daySaldo = ptError.Item2;
                    saldoOnDay = String.Empty;
                    error = ptError.Item3;

                    ErrorReportLines.Add(new TAErrorReportLine(ref currentWsRow, 0,
                                date, start, end, total, daySaldo, saldoOnDay, error, DateTime.MinValue, ref i));
                }
            }
        }

        /// <summary>
        /// Writes one data line into seven consecutive cells starting at column; the last argument
        /// is not read.
        /// </summary>
        private void createRow(int row, int column, string date, string start, string end, string total, string error, string daySaldo, string saldoOnDay, int i)
        {
            WriteData(date, row, column++);
            WriteData(start, row, column++);
            WriteData(end, row, column++);
            WriteData(total, row, column++);
            WriteData(daySaldo, row, column++);
            WriteData(saldoOnDay, row, column++);
            WriteData(error, row, column++);

            if (isPDF)
            {
                SetRowDataStyle(workSheet.Rows[row], columnPercentage.Length - 1);
            }
            // Advances the shared cursor after each rendered line.
            currentWsRow++;
        }

        /// <summary>
        /// Renders a user header line from a fresh lookup by id; an unknown id writes nothing and
        /// leaves the cursor where it was.
        /// </summary>
        private void addUser(int row, int userId)
        {
            Domain.User user = UsersRepository.GetUser(userId);

            if (user != null)
            {
                var departmentName = DepartmentsRepository.GetName(user.DepartmentId);
                int column = 0;
                WriteData(TranslationManager.Translate("mm_user", "User", reportLang) + ": ", row, column++);
                WriteData(user.LastAndFirstName, row, column++);
                WriteData(departmentName, row, column++);
                WriteData(TranslationManager.Translate("blk_card", "Card", reportLang) + ": ", row, column++);
                WriteData(user.Card, row, column++);
                // Personal id label and value are added only when printPersonalId is set, giving
                // seven cells instead of five.
                if(printPersonalId)
                {
                    WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang) + ": ", row, column++);
                    WriteData(user.PersonalId, row, column++);
                }

                // PDF header rows get a distinct font colour, size and centring to separate users
                // visually.
                if (isPDF)
                {
                    workSheet.Rows[row].Style.Font.Color = SpreadsheetColor.FromArgb(125, 33, 33);
                    workSheet.Rows[row].Style.Font.Size = 200;
                    workSheet.Rows[row].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                }

                currentWsRow++;
            }
        }

        /// <summary>
        /// Maps a DayOfWeek to the three-letter translated abbreviation loaded in the constructor.
        /// </summary>
        private string GetDayOfWeek(DayOfWeek day)
        {
            string dayOfWeek = string.Empty;

            switch (day)
            {
                case DayOfWeek.Monday:
                    dayOfWeek = Monday;
                    break;
                case DayOfWeek.Tuesday:
                    dayOfWeek = Tuesday;
                    break;
                case DayOfWeek.Wednesday:
                    dayOfWeek = Wednesday;
                    break;
                case DayOfWeek.Thursday:
                    dayOfWeek = Thursday;
                    break;
                case DayOfWeek.Friday:
                    dayOfWeek = Friday;
                    break;
                case DayOfWeek.Saturday:
                    dayOfWeek = Saturday;
                    break;
                case DayOfWeek.Sunday:
                    dayOfWeek = Sunday;
                    break;
            }

            return dayOfWeek;
        }

        /// <summary>
        /// Maps months 1 to 12 to translated names; any other number returns an empty string.
        /// </summary>
        private string GetMonthName(int month)
        {
            string monthName = string.Empty;

            switch (month)
            {
                case 1:
                    monthName = January;
                    break;
                case 2:
                    monthName = February;
                    break;
                case 3:
                    monthName = March;
                    break;
                case 4:
                    monthName = April;
                    break;
                case 5:
                    monthName = May;
                    break;
                case 6:
                    monthName = June;
                    break;
                case 7:
                    monthName = July;
                    break;
                case 8:
                    monthName = August;
                    break;
                case 9:
                    monthName = September;
                    break;
                case 10:
                    monthName = October;
                    break;
                case 11:
                    monthName = November;
                    break;
                case 12:
                    monthName = December;
                    break;
            }

            return monthName;
        }

        /// <summary>
        /// Returns the worktimes in the range that match at least one enabled day-level filter,
        /// plus a synthesized day record when a DAILY and a REQUEST record on the same day fail a
        /// combined check. A user not found by id gives an empty list.
        /// </summary>
        private List<Domain.TA.Worktime> GetFilteredWorktimesByUserId(int userId, DateTime fromTime, DateTime toTime, ReportErrorFilters errorFilters, TAWorktimesNavigator taNavigator)
        {
            List<Domain.TA.Worktime> filteredWorktimes = new List<Domain.TA.Worktime>();
            Domain.User user = UsersRepository.GetUserIfSet(userId);

            if (user != null)
            {
                // Weekday, holiday and rest-day filtering applies only when ReportDayFilters is
                // set; without it every day in the range is examined.
                bool applyFilter = errorFilters.ReportDayFilters != null;
                Domain.Interval interval = null;

                if (applyFilter)
                {
                    interval = new Domain.Interval
                    {
                        Monday = errorFilters.ReportDayFilters.ShowMondays,
                        Tuesday = errorFilters.ReportDayFilters.ShowTuesdays,
                        Wednesday = errorFilters.ReportDayFilters.ShowWednesdays,
                        Thursday = errorFilters.ReportDayFilters.ShowThursdays,
                        Friday = errorFilters.ReportDayFilters.ShowFridays,
                        Saturday = errorFilters.ReportDayFilters.ShowSaturdays,
                        Sunday = errorFilters.ReportDayFilters.ShowSundays,
                        Holiday = errorFilters.ReportDayFilters.ShowHolidays,
                        HolidayExclusive = errorFilters.ReportDayFilters.HolidaysExculding,
                        Restday = errorFilters.ReportDayFilters.ShowRestDays,
                        RestdayExclusive = errorFilters.ReportDayFilters.RestDayExcluding
                    };
                }
                
                // Both ends are inclusive and compared by date only, so a range on one day still
                // examines that day.
                for (DateTime date = fromTime.Date; date <= toTime.Date; date = date.AddDays(1))
                {
                    List<Domain.TA.Worktime> dayWorktimes = taNavigator.GetWorktimes(date);
                    int dayTotal = 0;
                    int unstacked = 0;

                    if (applyFilter)
                    {
                        // Holiday and rest-day status are taken for the entry place of the first
                        // DAILY record of the day, or place 0 when the day has none.
                        int clockingPlaceId = 0;
                        Domain.TA.Worktime dailyWorktime = dayWorktimes.FirstOrDefault(w => w.master == Domain.TA.WorktimesRecordType.DAILY);
                        if (dailyWorktime != null) { clockingPlaceId = dailyWorktime.EventInPlaceId; }

                        bool isHoliday = taNavigator.IsHoliday(clockingPlaceId, date);
                        bool isRestday = taNavigator.IsRestday(clockingPlaceId, date);

                        // Days on which the weekday, holiday and rest-day interval is not active
                        // are skipped entirely, including the combined check below.
                        if (!TimetablesRepository.IsIntervalActiveOnDate(interval, date, isHoliday, isRestday))
                        {
                            continue;
                        }
                    }
                    
                    // After the loop, earliestDaily holds the last DAILY record in list order, and
                    // latestRequest holds the REQUEST with the greatest entry time, a later record
                    // winning ties.
                    Domain.TA.Worktime earliestDaily = null;
                    Domain.TA.Worktime latestRequest = null;

                    foreach (Domain.TA.Worktime worktime in dayWorktimes)
                    {
                        bool isDailyWorktime = worktime.master == Domain.TA.WorktimesRecordType.DAILY;
                        bool isRequest = worktime.master == Domain.TA.WorktimesRecordType.REQUEST;
                        bool isDailyOrRequest = isDailyWorktime || isRequest;

                        // A record is kept when any enabled check hits. Only-entry means an entry
                        // with no exit or with an exit at midnight of the start day; short
                        // interval means sumtime below 3; sum and saldo checks apply to DAILY and
                        // REQUEST records only, and the less-than checks ignore zero values.
                        // IntervalId and StatisticId must be non-null, or Any throws.
                        if
                        (
                            (errorFilters.IsNotPresent && worktime.StatId == TASettings.StatisticNotPresent.Id)
                            || (errorFilters.IsOnlyEntry && (worktime.InTime != DateTime.MinValue && (worktime.OutTime == DateTime.MinValue || worktime.OutTime == worktime.startDay.Date)))
                            || (errorFilters.IsShortInterval && (worktime.InTime != DateTime.MinValue && worktime.sumtime < 3))
                            || (errorFilters.IsEntryError && worktime.InTimeError)
                            || (errorFilters.IsExitError && worktime.OutTimeError)
                            || (errorFilters.IsDifferentLocation && worktime.EventInPlaceId != worktime.EventOutPlaceId)
                            || (errorFilters.IsSumLess && isDailyOrRequest && worktime.DayTotal < errorFilters.SumLess && worktime.DayTotal != 0)
                            || (errorFilters.IsSumGreater && isDailyOrRequest && worktime.DayTotal > errorFilters.SumGreater)
                            || (errorFilters.IsDaySaldoLess && isDailyOrRequest && (worktime.DayTotal - worktime.WorkObligation) < errorFilters.DaySaldoLess)
                            || (errorFilters.IsDaySaldoGreater && isDailyOrRequest && (worktime.DayTotal - worktime.WorkObligation) > errorFilters.DaySaldoGreater)
                            || (errorFilters.IsSaldoOnDayLess && isDailyOrRequest && worktime.SaldoOnDay < errorFilters.SaldoOnDayLess && worktime.SaldoOnDay != 0)
                            || (errorFilters.IsSaldoOnDayGreater && isDailyOrRequest && worktime.SaldoOnDay > errorFilters.SaldoOnDayGreater)

                            || errorFilters.IntervalId.Any(id => id == worktime.IntervalId)
                            || errorFilters.StatisticId.Any(id => id == worktime.StatId)
                        )
                        {
                            // With ShowOnlyDaysWithWorkObligation set, only matching records that
                            // carry a positive work obligation are kept.
                            if (!errorFilters.ShowOnlyDaysWithWorkObligation || (errorFilters.ShowOnlyDaysWithWorkObligation && worktime.WorkObligation > 0))
                            {
                                filteredWorktimes.Add(worktime);
                            }
                        }

                        // DAILY and REQUEST records of the day add to the combined worked time and
                        // day total used by the check below.
                        if (isDailyOrRequest)
                        {
                            unstacked += worktime.sumtime;
                            dayTotal += worktime.DayTotal;

                            if (isDailyWorktime)
                            {
                                earliestDaily = worktime;
                            }

                            if (isRequest && (latestRequest == null || (latestRequest.InTime <= worktime.InTime)))
                            {
                                latestRequest = worktime;
                            }
                        }
                    }

                    // The combined check runs only when both a DAILY and a REQUEST record exist
                    // that day; with daily sumtime 1 and request sumtime 1, unstacked is 2 and the
                    // short-interval check hits, since 2 ≤ 2.
                    if (earliestDaily != null && latestRequest != null &&
                        ((errorFilters.IsShortInterval && earliestDaily.InTime != DateTime.MinValue && unstacked <= 2) ||
                         (errorFilters.IsSumLess && dayTotal < errorFilters.SumLess && dayTotal != 0) ||
                         (errorFilters.IsSumGreater && dayTotal > errorFilters.SumGreater)))
                    {
                        // The merged record takes its entry from the DAILY record and its exit
                        // from the REQUEST record, so one line shows the combined span.
                        Domain.TA.Worktime filteredWorktime = new Domain.TA.Worktime();
                        filteredWorktime.master = Domain.TA.WorktimesRecordType.DAILY;
                        filteredWorktime.startDay = earliestDaily.startDay;
                        filteredWorktime.EventInTime = earliestDaily.EventInTime;
                        filteredWorktime.InTime = earliestDaily.InTime;
                        filteredWorktime.InTimeText = earliestDaily.InTimeText;
                        filteredWorktime.EventOutTime = latestRequest.EventOutTime;
                        filteredWorktime.OutTime = latestRequest.OutTime;
                        filteredWorktime.OutTimeText = latestRequest.OutTimeText;
                        // sumtime holds the summed worked time of both records; other fields keep
                        // the defaults of a new Worktime.
                        filteredWorktime.sumtime = unstacked;

                        filteredWorktimes.Add(filteredWorktime);
                    }
                }
            }

            return filteredWorktimes;
        }

        /// <summary>
        /// Collects lines for every time-and-attendance user in list order, each user processed
        /// from the later of fromTime and their TA start date.
        /// </summary>
        public void GetErrorReportLines(DateTime fromTime, DateTime toTime, List<Domain.User> users, ReportErrorFilters errorFilters)
        {
            // fromTime is combined through MaxOrDefault with the first day of the year before
            // fromTime's year, and toTime through MinOrDefault with the last day of the year after
            // toTime's year.
            DateTime minMonth = DateTimeUtils.GetFirstDayOfYear(fromTime).AddYears(-1);
            fromTime = DateTimeUtils.MaxOrDefault(fromTime, minMonth);

            DateTime maxMonth = DateTimeUtils.GetLastDayOfYear(toTime).AddYears(1);
            toTime = DateTimeUtils.MinOrDefault(toTime, maxMonth);

            // The setting defaults to true, so personal ids are printed only when it is explicitly
            // set to false.
            if (!SettingsRepository.GetValue("NoPersonalIdOnReport", true))
            {
                printPersonalId = true;
            }

            List<TAErrorReportLine> errorReportLines = new List<TAErrorReportLine>();

            for (int i = 0; i < users.Count; i++)
            {
                Domain.User user = users[i];
                // Users not marked for time and attendance are skipped and receive no page break.
                if (!user.IsTimeAttendance) { continue; }

                // Monthly saldo months, attendance data and routes are all read from this per-user
                // start onward.
                DateTime errorReportStartDate = DateTimeUtils.MaxOrDefault(fromTime, user.TAStartDate);

                Log(Message.Debug, reportName, "Processing user " + (i + 1).ToString() + " of " + users.Count.ToString());
                AddUserDataToReport(user, errorReportStartDate, toTime, errorFilters, currentWsRow, currentWsColumn);
                // The break goes at the cursor as left after this user's lines, also for users
                // that produced no lines.
                if (addPageBreakAfterUser)
                {
                    AddPageBreak(currentWsRow);
                }
            }
        }

        /// <summary>
        /// Gives callers the accumulated list, the same instance that rendering iterates, not a
        /// copy.
        /// </summary>
        public List<TAErrorReportLine> GetErrorReportLines()
        {
            return ErrorReportLines;
        }
    }
}
