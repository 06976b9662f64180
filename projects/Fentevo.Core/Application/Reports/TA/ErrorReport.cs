/*
 * Builds an A4 portrait report that lists time-and-attendance irregularities for each user, and
 * returns whatever the base class's PublishReport produces for it. The constructor settles the
 * report language, then stores translated labels and the not-present statistic id in fields that
 * the later methods read. GenerateReport creates one five-column grid. For each user,
 * AddUserDataToReport collects two kinds of findings: monthly saldo records whose values break the
 * enabled limits, and day records picked by GetFilteredWorktimesByUserId. A user with any finding
 * gets a heading row, then saldo rows, then sorted day rows, all appended to the same grid through
 * createRow.
 */
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;
using Siberix.Graphics;
using Siberix.Report;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Text;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Each instance is tied to one language, because all labels are translated once in the
    /// constructor and reused for every user and row.
    /// </summary>
    public class ErrorReport : ReportBase
    {
        #region Private members
        private FentevoLib.Logger.IMessageLog log = FentevoLib.Logger.MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Three-letter translated weekday abbreviations, returned by GetDayOfWeek in front of each
        /// day row's date.
        /// </summary>
        private string Monday;
        private string Tuesday;
        private string Wednesday;
        private string Thursday;
        private string Friday;
        private string Saturday;
        private string Sunday;

        /// <summary>
        /// Full translated month names, returned by GetMonthName for the date column of saldo rows.
        /// </summary>
        private string January;
        private string February;
        private string March;
        private string April;
        private string May;
        private string June;
        private string July;
        private string August;
        private string September;
        private string October;
        private string November;
        private string December;

        /// <summary>
        /// Default Error-column text for a day row that neither is a summed day total nor has a
        /// statistic found for it.
        /// </summary>
        private string Absent;
        private string Sum;

        /// <summary>
        /// Labels shown in the Error column of a saldo row, chosen by the SaldoType that caused the
        /// row.
        /// </summary>
        private string Overtime;
        private string Stimulation;
        private string Transfer;
        private string PeriodSaldo;
        private string Saldo;
        private string ConfirmedTA;
        
        /// <summary>
        /// Column header captions, added in the same order as the cells that createRow fills.
        /// </summary>
        private string Date;
        private string Start;
        private string End;
        private string Total;
        private string Error;

        /// <summary>
        /// Statistic id for the NOT_PRESENT alias, looked up once per instance. Day records
        /// carrying this id are treated as absences both when filtering and when rendering.
        /// </summary>
        private int NotPresent;

        Style regularStyle = new Style(new Siberix.Graphics.Fonts.Arial(10), Brushes.Black);
        Style regularStyleBig = new Style(new Siberix.Graphics.Fonts.Arial(12), Brushes.Black);
        Style regularStyleGray = new Style(new Siberix.Graphics.Fonts.Arial(10), Brushes.Gray);
        Style regularStyleCodeksRed = new Style(new Siberix.Graphics.Fonts.Arial(10), HeaderSolidBrush);
        Style regularStyleSmall = new Style(new Siberix.Graphics.Fonts.Arial(8), Brushes.LightGray);

        Style boldStyle = new Style(new Siberix.Graphics.Fonts.ArialBold(10), Brushes.Black);
        Style boldStyleBig = new Style(new Siberix.Graphics.Fonts.ArialBold(12), Brushes.Black);
        /// <summary>
        /// The only style passed explicitly in this file; addUser uses it so each user's heading
        /// row stands out from its data rows.
        /// </summary>
        Style boldStyleCodeksRed = new Style(new Siberix.Graphics.Fonts.ArialBold(10), HeaderSolidBrush);
        #endregion

        /// <summary>
        /// A non-empty lang wins; otherwise the stored DefaultLanguage setting is used, and "en"
        /// applies when that setting is null.
        /// </summary>
        public ErrorReport(string lang)
        {
            // The setting is read twice, once for the null test and once for the value. An empty
            // stored value is kept as the language rather than replaced by "en".
            reportLang = (Repositories.SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : Repositories.SettingsRepository.GetValue("DefaultLanguage"));
            if (!string.IsNullOrEmpty(lang))
            {
                reportLang = lang;
            }

            // Each translated weekday must be at least three characters long, because Substring(0,
            // 3) throws ArgumentOutOfRangeException on a shorter string.
            Monday = FentevoLib.Translations.TranslationManager.Translate("mm_monday", "Monday", reportLang).Substring(0, 3);
            Tuesday = FentevoLib.Translations.TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang).Substring(0, 3);
            Wednesday = FentevoLib.Translations.TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang).Substring(0, 3);
            Thursday = FentevoLib.Translations.TranslationManager.Translate("mm_thursday", "Thursday", reportLang).Substring(0, 3);
            Friday = FentevoLib.Translations.TranslationManager.Translate("mm_friday", "Friday", reportLang).Substring(0, 3);
            Saturday = FentevoLib.Translations.TranslationManager.Translate("mm_saturday", "Saturday", reportLang).Substring(0, 3);
            Sunday = FentevoLib.Translations.TranslationManager.Translate("mm_sunday", "Sunday", reportLang).Substring(0, 3);

            January = FentevoLib.Translations.TranslationManager.Translate("mm_january", "January", reportLang);
            February = FentevoLib.Translations.TranslationManager.Translate("mm_february", "February", reportLang);
            March = FentevoLib.Translations.TranslationManager.Translate("mm_march", "March", reportLang);
            April = FentevoLib.Translations.TranslationManager.Translate("mm_april", "April", reportLang);
            May = FentevoLib.Translations.TranslationManager.Translate("mm_may", "May", reportLang);
            June = FentevoLib.Translations.TranslationManager.Translate("mm_june", "June", reportLang);
            July = FentevoLib.Translations.TranslationManager.Translate("mm_july", "July", reportLang);
            August = FentevoLib.Translations.TranslationManager.Translate("mm_august", "August", reportLang);
            September = FentevoLib.Translations.TranslationManager.Translate("mm_september", "September", reportLang);
            October = FentevoLib.Translations.TranslationManager.Translate("mm_october", "October", reportLang);
            November = FentevoLib.Translations.TranslationManager.Translate("mm_november", "November", reportLang);
            December = FentevoLib.Translations.TranslationManager.Translate("mm_december", "December", reportLang);

            Absent = FentevoLib.Translations.TranslationManager.Translate("mm_absent", "Absent", reportLang);
            Sum = FentevoLib.Translations.TranslationManager.Translate("ta_sum", "Sum", reportLang);

            Overtime = FentevoLib.Translations.TranslationManager.Translate("stat_overtime", "Overtime", reportLang);
            Stimulation = FentevoLib.Translations.TranslationManager.Translate("stat_stimulation", "Stimulation", reportLang);
            Transfer = FentevoLib.Translations.TranslationManager.Translate("ta_transfer", "Transfer", reportLang);
            PeriodSaldo = FentevoLib.Translations.TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang);
            Saldo = FentevoLib.Translations.TranslationManager.Translate("ta_saldo", "Saldo", reportLang);
            // The ConfirmedTA field holds the text stored under the unconfirmed key. It labels
            // saldo months that nobody has approved.
            ConfirmedTA = FentevoLib.Translations.TranslationManager.Translate( "ta_unconfirmed_TA", "Unconfirmed T&A", reportLang);

            Date = FentevoLib.Translations.TranslationManager.Translate("mm_date", "Date", reportLang);
            Start = FentevoLib.Translations.TranslationManager.Translate("mm_start", "Start", reportLang);
            End = FentevoLib.Translations.TranslationManager.Translate("ta_end", "End", reportLang);
            Total = FentevoLib.Translations.TranslationManager.Translate("ta_total", "Total", reportLang);
            Error = FentevoLib.Translations.TranslationManager.Translate("mm_error", "Error", reportLang);

            // Resolved once here, so every user in one GenerateReport call is compared against the
            // same id.
            NotPresent = Repositories.StatisticsRepository.FindStatisticIdByAlias(Domain.StatAliasType.NOT_PRESENT);
        }
        
        /// <summary>
        /// Every user in userIds is written into one shared grid, so rows for all users follow each
        /// other in the input order. Users who are not found, or who have no findings, add nothing.
        /// </summary>
        public string GenerateReport(List<int> userIds, DateTime fromTime, DateTime toTime, ReportErrorFilters errorFilters)
        {
            //inicializacia reportu
            var report = new Report();
            // Report metadata only. The visible title is the text that CreateHeader adds.
            report.Info.Title = FentevoLib.Translations.TranslatedStrings.Report.Translate(reportLang);
            report.Info.Creator = "Codeks TA";
            report.Info.Copyright = "©2012 Fentevo Codeks TA";

            // inicializacia sekcie pre report
            ISection section = report.AddSection();
            // Spacing of 15 on all sides, with vertical spacing set again to the same value, keeps
            // the page margins even.
            section.Size = PageSize.A4;
            section.Alignment.Horizontal = HorizontalAlignment.Center;
            section.Orientation = Orientation.Portrait;
            section.Spacings.All = 15;
            section.Spacings.Vertical = 15;

            // The grid is created before the page header. Each user's rows are then appended to
            // this single grid, so its column header row is set once for the whole report.
            IGrid grid = CreateGrid(section);

            // DateTime.Now is passed in. CreateHeader strips the time part, but its title text
            // does not use the date.
            CreateHeader(section, DateTime.Now);

            // Users are processed one at a time. Each call reads repositories and may take that
            // user's write lock while its day records are collected.
            foreach (int userId in userIds)
            {
                AddUserDataToReport(userId, fromTime, toTime, errorFilters, grid);
            }
            
            // CreateFooter is given the same portrait orientation as the section.
            CreateFooter(section, true, Orientation.Portrait);

            // The string returned is whatever PublishReport yields for the finished report under
            // the name "ErrorReport".
            return PublishReport(report, "ErrorReport");
        }

        /// <summary>
        /// Adds a non-repeating page header with the logo image at the top-left corner and a
        /// right-aligned translated report title next to it.
        /// </summary>
        private void CreateHeader(ISection section, DateTime date)
        {
            // logo
            Siberix.Report.Section.IHeader header = section.AddHeader();
            // With Repeat false the logo and title are meant for the start of the report rather
            // than every page.
            header.Repeat = false;
            Image image = new Image("Assets/codeks.png");
            IImage headerImage = header.AddImage(image, 0f, 0f);

            Siberix.Graphics.Brush tableBackgrounFill = Brushes.White;

            // title
            IGrid titleGrid = header.AddGrid(281, 20);
            // The title grid takes half the header width and is placed at offset (281, 20) from
            // the header origin, which puts it to the right of the logo.
            titleGrid.Width = new RelativeWidth(50f);
            titleGrid.AddColumn();
            IRow row = titleGrid.AddRow();
            date = date.Date;
            // The cell passes 3 and 1 to CreateCell together with the header style from the base
            // class and a white background.
            CreateCell(row, FentevoLib.Translations.TranslationManager.Translate("ta_errorreport", "Error report", reportLang), HorizontalAlignment.Right, sectionHeaderStyle, tableBackgrounFill, 3, 1, null, null, TextAlignment.Default);
            
        }

        /// <summary>
        /// Defines the five result columns. Their relative widths add up to 100 (17 + 27 + 27 + 10
        /// + 19), so together they fill the grid's width.
        /// </summary>
        private IGrid CreateGrid(ISection section)
        {
            // grid
            IGrid hGrid = section.AddGrid();
            hGrid.Paddings.All = 0f;

            // Start and End get the widest columns because their text can hold a marker, a time, a
            // note and a bracketed original event time.
            hGrid.AddColumn().Width = new RelativeWidth(17f);// Date
            hGrid.AddColumn().Width = new RelativeWidth(27f);// Start
            hGrid.AddColumn().Width = new RelativeWidth(27f);// End
            hGrid.AddColumn().Width = new RelativeWidth(10f);// Total
            hGrid.AddColumn().Width = new RelativeWidth(19f);// Error

            // Left, right and bottom borders, plus rounded top corners with radius 5, give the
            // table a frame; no top border line is set apart from the corners.
            hGrid.Borders = new Borders();
            hGrid.Borders.Left = new Border(Pens.Black);
            hGrid.Borders.Right = new Border(Pens.Black);
            hGrid.Borders.Corners.TopLeft = new Corner(Pens.Black, 5);
            hGrid.Borders.Corners.TopRight = new Corner(Pens.Black, 5);
            hGrid.Borders.Bottom = new Border(Pens.Black);

            // The grid's header row comes from the base class's CreateHeader overload for grids.
            // Its five captions must stay in step with the cell order used in createRow.
            Siberix.Report.Grid.IHeader header = CreateHeader(hGrid);
            IRow hr = header.AddRow();
            AddCellToHeader(hr, Date);
            AddCellToHeader(hr, Start);
            AddCellToHeader(hr, End);
            AddCellToHeader(hr, Total);
            AddCellToHeader(hr, Error);

            return hGrid;
        }

        /// <summary>
        /// Gathers one user's findings, then writes them. Saldo findings are checked only when at
        /// least one saldo filter is on, while day findings are always collected. Nothing is
        /// written unless at least one finding exists.
        /// </summary>
        private void AddUserDataToReport(int userId, DateTime fromTime, DateTime toTime, ReportErrorFilters errorFilters, IGrid grid)
        {
            // An unknown user id gives null here, and the whole method does nothing for that user.
            Domain.User user = Repositories.UsersRepository.GetUserIfSet(userId);
            if (user != null)
            {
                List<Tuple<SaldoType, Domain.TA.UserSaldo>> saldosWithErrorSaldo = new List<Tuple<SaldoType, Domain.TA.UserSaldo>>();
                List<Domain.TA.Worktime> worktimes;

                // Month saldos are loaded only if a saldo limit or the unconfirmed check is
                // switched on. Without one, saldosWithErrorSaldo stays empty.
                if (errorFilters.IsOvertimeLess || errorFilters.IsOvertimeGreater || errorFilters.IsStimulationLess || errorFilters.IsStimulationGreater ||
                    errorFilters.IsTransferLess || errorFilters.IsTransferGreater || errorFilters.IsPeriodSaldoLess || errorFilters.IsPeriodSaldoGreater ||
                    errorFilters.IsSaldoLess || errorFilters.IsSaldoGreater || errorFilters.IsConfirmedWorktime)
                {
                    // The scan widens the range to whole months. It starts at the first day of
                    // fromTime's month and ends at the last day of toTime's month, so a range from
                    // mid-March to mid-May checks March, April and May.
                    DateTime firstDay = FentevoLib.Utils.DateTimeUtils.GetFirstDayOfMonth(fromTime);
                    DateTime lastDay = FentevoLib.Utils.DateTimeUtils.GetLastDayOfMonth(toTime);
                    // The loop steps one month at a time and stops once day reaches lastDay.
                    // Because day stays on the first of a month, the month of toTime is still
                    // visited.
                    for (DateTime day = firstDay; day < lastDay; day = day.AddMonths(1))
                    {
                        // Months with no stored saldo are skipped without producing a row.
                        Domain.TA.UserSaldo saldo = Repositories.TA.UserSaldoRepository.GetUserSaldoForMonthIfSet(userId, day.Year, day.Month);

                        if (saldo == null)
                            continue;

                        // A manually entered value replaces the computed one whenever its matching
                        // isHand flag is set. Both the filter here and the rendering later use the
                        // same rule.
                        int overtime = saldo.isHandOvertime ? saldo.HandOvertime : saldo.Overtime;
                        int stimulation = saldo.isHandStimulation ? saldo.HandStimulation : saldo.Stimulation;
                        int plus = saldo.isHandPlus ? saldo.HandPlus : saldo.Plus;
                        // The period saldo is the final saldo minus the transfer. For example, a
                        // Saldo of 600 with a Plus of 120 gives a period saldo of 480.
                        int periodSaldo = saldo.Saldo - plus;
                        int finalSaldo = saldo.Saldo;

                        // Each check only applies when its flag is on. One month can fail several
                        // checks and then adds one tuple per failed check, so it appears once for
                        // each.
                        if ((errorFilters.IsOvertimeLess && overtime < errorFilters.OvertimeLess) || (errorFilters.IsOvertimeGreater && overtime > errorFilters.OvertimeGreater))
                        {
                            saldosWithErrorSaldo.Add(Tuple.Create(SaldoType.Overtime, saldo));
                        }
                        if ((errorFilters.IsStimulationLess && stimulation < errorFilters.StimulationLess) || (errorFilters.IsStimulationGreater && stimulation > errorFilters.StimulationGreater))
                        {
                            saldosWithErrorSaldo.Add(Tuple.Create(SaldoType.Stimulation, saldo));
                        }
                        if ((errorFilters.IsTransferLess && plus < errorFilters.TransferLess) || (errorFilters.IsTransferGreater && plus > errorFilters.TransferGreater))
                        {
                            saldosWithErrorSaldo.Add(Tuple.Create(SaldoType.Transfer, saldo));
                        }
                        if ((errorFilters.IsPeriodSaldoLess && periodSaldo < errorFilters.PeriodSaldoLess) || (errorFilters.IsPeriodSaldoGreater && periodSaldo > errorFilters.PeriodSaldoGreater))
                        {
                            saldosWithErrorSaldo.Add(Tuple.Create(SaldoType.PeriodSaldo, saldo));
                        }
                        if ((errorFilters.IsSaldoLess && finalSaldo < errorFilters.SaldoLess) || (errorFilters.IsSaldoGreater && finalSaldo > errorFilters.SaldoGreater))
                        {
                            saldosWithErrorSaldo.Add(Tuple.Create(SaldoType.Saldo, saldo));
                        }
                        // A month counts as unconfirmed only when it has no admin approver id, no
                        // user approver id and the approval date is still DateTime.MinValue.
                        if (errorFilters.IsConfirmedWorktime && saldo.ApprovedByAdminId == 0 && saldo.ApprovedByUserId == 0 && saldo.ApprovalDate == DateTime.MinValue)
                        {
                            saldosWithErrorSaldo.Add(Tuple.Create(SaldoType.ConfirmedTA, saldo));
                        }
                    }
                }
                // Day findings are collected regardless of which saldo filters are set. They may
                // be empty if the range is invalid or nothing matches.
                worktimes = GetFilteredWorktimesByUserId(userId, fromTime, toTime, errorFilters);
                
                // The user heading is written only when there is at least one finding, so users
                // without errors leave no trace in the report.
                if (saldosWithErrorSaldo.Count > 0 || worktimes.Count > 0)
                {
                    // These defaults are overwritten before every row. The saldo loop sets all
                    // five values in each case, and the day loop resets them at the start of each
                    // pass.
                    var dateText = String.Empty;
                    var startText = "--:--";
                    var endText = "--:--";
                    var totalText = "--:--";
                    var errorText = Absent;

                    // Running data-row index passed by reference into createRow and given to
                    // AddCellToRow for each cell. It continues from saldo rows into day rows.
                    int i = 0;
                    // The heading row passes a fixed index of 1 and does not advance i.
                    addUser(grid, user);

                    //saldo errory
                    foreach (Tuple<SaldoType, Domain.TA.UserSaldo> tuple in saldosWithErrorSaldo)
                    {
                        SaldoType errorType = tuple.Item1;
                        Domain.TA.UserSaldo saldo = tuple.Item2;

                        // A saldo row covers its whole month. Start and end show the first and
                        // last day as short dates in the current culture.
                        DateTime start = new DateTime(saldo.ForYear, saldo.Month, 1);
                        DateTime end = FentevoLib.Utils.DateTimeUtils.GetLastDayOfMonth(new DateTime(saldo.ForYear, saldo.Month, 1));
                        // The interpolated string is already complete, so String.Format only
                        // returns it as it is.
                        dateText = String.Format($"{GetMonthName(saldo.Month)} {saldo.ForYear}");

                        startText = start.ToShortDateString();
                        endText = end.ToShortDateString();

                        // The same hand-override rule as in the filter is applied again, so the
                        // value shown matches the value that failed the check.
                        int overtime = saldo.isHandOvertime ? saldo.HandOvertime : saldo.Overtime;
                        int stimulation = saldo.isHandStimulation ? saldo.HandStimulation : saldo.Stimulation;
                        int plus = saldo.isHandPlus ? saldo.HandPlus : saldo.Plus;
                        int periodSaldo = saldo.Saldo - plus;
                        int finalSaldo = saldo.Saldo;

                        // Each SaldoType sets both the Total text and the Error label. An
                        // unconfirmed month shows an empty Total because no single amount failed.
                        switch (errorType)
                        {
                            case SaldoType.Overtime:
                                totalText = FentevoLib.Utils.DateTimeUtils.FormatTime(overtime);
                                errorText = Overtime;
                                break;
                            case SaldoType.Stimulation:
                                totalText = FentevoLib.Utils.DateTimeUtils.FormatTime(stimulation);
                                errorText = Stimulation;
                                break;
                            case SaldoType.Transfer:
                                totalText = FentevoLib.Utils.DateTimeUtils.FormatTime(plus);
                                errorText = Transfer;
                                break;
                            case SaldoType.PeriodSaldo:
                                totalText = FentevoLib.Utils.DateTimeUtils.FormatTime(periodSaldo);
                                errorText = PeriodSaldo;
                                break;
                            case SaldoType.Saldo:
                                totalText = FentevoLib.Utils.DateTimeUtils.FormatTime(finalSaldo);
                                errorText = Saldo;
                                break;
                            case SaldoType.ConfirmedTA:
                                totalText = "";
                                errorText = ConfirmedTA;
                                break;
                        }
                        // Rows appear in the order of saldosWithErrorSaldo: by month, and within a
                        // month in the order the checks ran.
                        createRow(grid, dateText, startText, endText, totalText, errorText, ref i);
                    }
                    //worktimes errory
                    foreach (Domain.TA.Worktime worktime in worktimes.OrderBy(w => w.startDay).ThenBy(w => w.Id > 0).ThenBy(w => w.master != Domain.TA.WorktimesRecordType.INMovementRecord).ThenBy(w => w.master == Domain.TA.WorktimesRecordType.HalfOvertime).ThenBy(w => w.InTime == DateTime.MinValue).ThenBy(w => w.InTime).ThenBy(w => w.OutTime))
                    {
                        // Rows are sorted by day. Within a day, records with Id of 0 or less come
                        // first (false sorts before true), then entry records, then the rest, with
                        // HalfOvertime after the others and records without an InTime last.
                        // Remaining ties are ordered by InTime, then OutTime.
                        dateText = String.Format(GetDayOfWeek(worktime.startDay.DayOfWeek) + " " + worktime.startDay.Date.ToShortDateString());

                        startText = "--:--";
                        endText = "--:--";
                        totalText = "--:--";
                        // The day totals built in GetFilteredWorktimesByUserId never assign Id.
                        // When Id keeps the value 0 they are labelled Sum; any other record starts
                        // with Absent.
                        errorText = worktime.Id == 0 ? Sum : Absent;

                        // A not-present record with no worked time is written with dashes for
                        // every time column and skips the statistic lookup.
                        if (worktime.sumtime == 0 && worktime.StatId == NotPresent)
                        {
                            createRow(grid, dateText, startText, endText, totalText, errorText, ref i);
                            continue;
                        }

                        //Start
                        if (worktime.InTime > DateTime.MinValue)
                        {
                            // A leading "*" marks an edited entry time. If the edited time differs
                            // from the recorded event time, the event time is appended in
                            // parentheses with its own "*".
                            startText = worktime.InChanged ? String.Format("*") : string.Empty;
                            startText += FentevoLib.Utils.DateTimeUtils.FormatTime(worktime.InTime);
                            startText += " " + worktime.InTimeText;

                            // DateTime.MinValue is the marker for "no time", so only real times
                            // are shown; a missing time keeps the "--:--" placeholder.
                            if (worktime.InTime != worktime.EventInTime)
                            {
                                startText += String.Format($" (*{FentevoLib.Utils.DateTimeUtils.FormatTime(worktime.EventInTime)})");
                            }
                        }
                        //End
                        if (worktime.OutTime > DateTime.MinValue)
                        {
                            // Exit time uses the same marker and bracket rule as the entry time,
                            // based on OutChanged and EventOutTime.
                            endText = worktime.OutChanged ? String.Format("*") : string.Empty;
                            endText += FentevoLib.Utils.DateTimeUtils.FormatTime(worktime.OutTime);
                            endText += " " + worktime.OutTimeText;

                            if (worktime.OutTime != worktime.EventOutTime)
                            {
                                endText += String.Format($" (*{FentevoLib.Utils.DateTimeUtils.FormatTime(worktime.EventOutTime)})");
                            }

                            // Total is filled only when an exit time exists, so records that only
                            // have an entry keep "--:--".
                            totalText = FentevoLib.Utils.DateTimeUtils.FormatTime(worktime.sumtime);
                        }

                        // When the record's statistic exists, its description replaces the Sum or
                        // Absent label. This also applies to day totals, whose StatId is never set
                        // when they are built.
                        Domain.Statistic statistic = Repositories.StatisticsRepository.GetById(worktime.StatId);
                        if (statistic != null)
                        {
                            errorText = statistic.Description;
                        }
                        
                        // Each remaining day record produces exactly one row, after the saldo rows
                        // of the same user.
                        createRow(grid, dateText, startText, endText, totalText, errorText, ref i);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one data row in column order (date, start, end, total, error) with centred text
        /// and the default style chosen by AddCellToRow from the row index.
        /// </summary>
        private void createRow(IGrid grid, String date, String start, String end, String total, String error, ref int i)
        {
            Siberix.Report.Grid.IRow r = grid.AddRow();

            AddCellToRow(r, i, date, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, null);
            AddCellToRow(r, i, start, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, null);
            AddCellToRow(r, i, end, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, null);
            AddCellToRow(r, i, total, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, null);
            AddCellToRow(r, i, error, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, null);
            // The counter is advanced after the row, so the next call passes the following index
            // to AddCellToRow.
            i = i + 1;
        }

        /// <summary>
        /// Writes the user's heading row, which reuses the five data columns for label and value
        /// pairs. The columns no longer match their captions on this row.
        /// </summary>
        private void addUser(IGrid grid, Domain.User user)
        {
            if (user != null)
            {
                //jednotlivy pracovnik
                Siberix.Report.Grid.IRow r = grid.AddRow();

                // Index 1 and the bold red style are used for every heading cell, regardless of
                // how many data rows came before.
                AddCellToRow(r, 1, FentevoLib.Translations.TranslationManager.Translate("mm_user", "User", reportLang) + ": ", Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, boldStyleCodeksRed);
                AddCellToRow(r, 1, user.LastAndFirstName, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, boldStyleCodeksRed);
                AddCellToRow(r, 1, user.DepartmentName, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, boldStyleCodeksRed);
                AddCellToRow(r, 1, FentevoLib.Translations.TranslationManager.Translate("blk_card", "Card", reportLang) + ": ", Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, boldStyleCodeksRed);
                AddCellToRow(r, 1, user.Card, Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle, boldStyleCodeksRed);
                
            }
        }

        /// <summary>
        /// Maps a weekday to its stored three-letter translation. The switch covers all seven
        /// DayOfWeek values.
        /// </summary>
        private string GetDayOfWeek(DayOfWeek day)
        {
            string s = string.Empty;

            switch (day)
            {
                case DayOfWeek.Monday:
                    s = Monday;
                    break;
                case DayOfWeek.Tuesday:
                    s = Tuesday;
                    break;
                case DayOfWeek.Wednesday:
                    s = Wednesday;
                    break;
                case DayOfWeek.Thursday:
                    s = Thursday;
                    break;
                case DayOfWeek.Friday:
                    s = Friday;
                    break;
                case DayOfWeek.Saturday:
                    s = Saturday;
                    break;
                case DayOfWeek.Sunday:
                    s = Sunday;
                    break;
            }
            return s;
        }

        /// <summary>
        /// Maps a month number to its translated name. A value outside 1 to 12 returns an empty
        /// string.
        /// </summary>
        private string GetMonthName(int month)
        {
            string s = string.Empty;
            switch (month)
            {
                case 1:
                    s = January;
                    break;
                case 2:
                    s = February;
                    break;
                case 3:
                    s = March;
                    break;
                case 4:
                    s = April;
                    break;
                case 5:
                    s = May;
                    break;
                case 6:
                    s = June;
                    break;
                case 7:
                    s = July;
                    break;
                case 8:
                    s = August;
                    break;
                case 9:
                    s = September;
                    break;
                case 10:
                    s = October;
                    break;
                case 11:
                    s = November;
                    break;
                case 12:
                    s = December;
                    break;
            }
            return s;
        }

        /// <summary>
        /// Returns the day records that fail an enabled check or match a listed statistic or
        /// interval id, plus one summed record for each day whose combined times fail a day-level
        /// check. Returns an empty list for an unknown user, a null filter set, an empty range or a
        /// span of 367 days or more.
        /// </summary>
        private List<Domain.TA.Worktime> GetFilteredWorktimesByUserId(int userId, DateTime fromTime, DateTime toTime, ReportErrorFilters errorFilters)
        {
            List<Domain.TA.Worktime> worktimes = new List<Domain.TA.Worktime>();
            
            Domain.User userIfSet = Repositories.UsersRepository.GetUserIfSet( userId );

            if( userIfSet != null )
            {
                // The range is clamped at the start so it never begins before the user's
                // TAStartDate. If fromTime is earlier, the scan starts at TAStartDate instead.
                fromTime = new DateTime( Math.Max( fromTime.Ticks, userIfSet.TAStartDate.Ticks ) );
                // The range is clamped at the end to today, so future days are never scanned. A
                // fully future range then has fromTime after toTime and yields nothing.
                toTime = new DateTime( Math.Min( toTime.Ticks, DateTime.Today.Ticks ) );

                // TimeSpan.Days counts whole days of the difference, so spans of up to 366 days
                // pass. errorFilters is first tested for null here, after the clamping.
                if( fromTime <= toTime && ( toTime - fromTime ).Days < 367 && errorFilters != null )
                {
                    // The user's write lock is held for all navigation and filtering, so other
                    // holders of that lock wait until the whole range is done.
                    using( userIfSet.Locker.ObjectWriteLock() )
                    {
                        // The navigator is built once for the clamped range and then asked for
                        // each day in turn.
                        TAWorktimesNavigator navigator = new TAWorktimesNavigator( userId, fromTime, toTime );
                        
                        // Both ends are included: the loop runs from the date part of fromTime
                        // through the date part of toTime.
                        for( DateTime day = fromTime.Date; day <= toTime.Date; day = day.AddDays( 1 ) )
                        {
                            List<Domain.TA.Worktime> worktimesForDay = navigator.GetWorktimes( day );

                            // Per-day running totals of sumtime and DayTotal over entry and exit
                            // records only. They feed the day-level check after the inner loop.
                            int dayActualSum = 0;
                            int dayTotalSum = 0;

                            // The last entry record seen in list order, and the exit record with
                            // the latest InTime (a later record wins ties). Both are needed to
                            // build a day total.
                            Domain.TA.Worktime entry = null;
                            Domain.TA.Worktime exit = null;

                            //smycka nad prichodmi a odchodmi v prislusnom dni
                            foreach( Domain.TA.Worktime worktime in worktimesForDay )
                            {
                                // Only these two record types count as movements. Movements are
                                // the only records summed and the only ones the per-record sum
                                // limits apply to.
                                bool isEntry = worktime.master == Domain.TA.WorktimesRecordType.INMovementRecord;
                                bool isExit = worktime.master == Domain.TA.WorktimesRecordType.OUTMovementRecord;
                                bool isMovement = isEntry || isExit;

                                // The condition reads "not passing every enabled check", so a
                                // record is added if it fails any enabled check. Checks:
                                // not-present statistic; entry with an exit of MinValue or exactly
                                // midnight of its day; entry with sumtime under 3; entry or exit
                                // error; different in and out places; movement whose non-zero
                                // DayTotal is under SumLess or whose DayTotal is over SumGreater.
                                // A record is also added if its IntervalId or its StatId is in the
                                // filter lists.
                                if (!((!errorFilters.IsNotPresent || worktime.StatId != NotPresent) && 
                                    (!errorFilters.IsOnlyEntry || !(worktime.InTime > DateTime.MinValue) || !(worktime.OutTime == DateTime.MinValue) && !(worktime.OutTime == worktime.startDay.Date)) && 
                                    (!errorFilters.IsShortInterval || !(worktime.InTime > DateTime.MinValue) || worktime.sumtime >= 3) && 
                                    (!errorFilters.IsEntryError || !worktime.InTimeError) && 
                                    (!errorFilters.IsExitError || !worktime.OutTimeError) && 
                                    (!errorFilters.IsDifferentLocation || worktime.EventInPlaceId == worktime.EventOutPlaceId) && 
                                    (!(errorFilters.IsSumLess & isMovement) || worktime.DayTotal >= errorFilters.SumLess || worktime.DayTotal == 0) && 
                                    (!(errorFilters.IsSumGreater & isMovement) || worktime.DayTotal <= errorFilters.SumGreater) && 
                                    !errorFilters.IntervalId.Any(id => id == worktime.IntervalId)) ||
                                    errorFilters.StatisticId.Any(id => id == worktime.StatId))
                                {
                                    worktimes.Add(worktime);
                                }

                                // Every movement adds to the day sums, whether or not it was
                                // selected above.
                                if (isMovement)
                                {
                                    dayActualSum += worktime.sumtime;
                                    dayTotalSum += worktime.DayTotal;
                                    // A later entry record replaces an earlier one, so the day
                                    // total takes its start from the last entry in list order.
                                    if ( isEntry )
                                    {
                                        entry = worktime;
                                    }

                                    // Example: exits with InTime 12:00 and 17:00 in either order
                                    // leave the 17:00 record as exit, whose OutTime ends the day
                                    // total.
                                    if ( isExit && ( exit == null || exit.InTime <= worktime.InTime ) )
                                    {
                                        exit = worktime;
                                    }
                                    
                                }
                            }

                            // Needs both an entry and an exit. The day qualifies when the
                            // short-interval check fails on dayActualSum (under 3 with an entry
                            // time), when a non-zero dayTotalSum is under SumLess, or when
                            // dayTotalSum is over SumGreater with that flag on.
                            if ( entry != null && exit != null && ( !( ( !errorFilters.IsShortInterval || !(entry.InTime > DateTime.MinValue) || dayActualSum >= 3 ) && ( !errorFilters.IsSumLess || dayTotalSum >= errorFilters.SumLess || dayTotalSum == 0 ) ) || ( errorFilters.IsSumGreater && dayTotalSum > errorFilters.SumGreater ) ) )
                            {
                                //pridat do listu nasumovany worktime
                                Domain.TA.Worktime fakeMovement = new Domain.TA.Worktime();
                                // Marking the total as an entry record places it among entries
                                // when the report sorts rows, and its unset Id gives it the Sum
                                // label.
                                fakeMovement.master = Domain.TA.WorktimesRecordType.INMovementRecord;
                                fakeMovement.startDay = entry.startDay;
                                fakeMovement.EventInTime = entry.EventInTime;
                                fakeMovement.InTime = entry.InTime;
                                fakeMovement.InTimeText = entry.InTimeText;
                                fakeMovement.EventOutTime = exit.EventOutTime;
                                fakeMovement.OutTime = exit.OutTime;
                                fakeMovement.OutTimeText = exit.OutTimeText;
                                // sumtime holds the day's combined movement time, so the Total
                                // column of this row shows the whole day, spanning from the
                                // entry's InTime to the exit's OutTime.
                                fakeMovement.sumtime = dayActualSum;

                                worktimes.Add(fakeMovement);
                            }

                        }
                    }
                }
            }
            // The list is in day order with each day's totals after its individual records. The
            // report sorts it again before writing rows.
            return worktimes;
        }
        /// <summary>
        /// Names which saldo check a month failed. AddUserDataToReport uses it to choose the value
        /// and label of each saldo row.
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
    }
}
