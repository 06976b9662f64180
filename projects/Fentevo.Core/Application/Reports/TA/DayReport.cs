/*
 * Builds a one-day time-attendance report as an A4 portrait document and returns whatever
 * PublishReport produces for it. GenerateReport sets up the report and its single section, adds
 * the ReportBase page header and footer, then hands the section to CreateBody, which fills one
 * six-column grid. For each selected user, CreateBody reads that day's work intervals through
 * TAWorktimesNavigator and prints a whole-day row, optionally followed by rows for the
 * sub-intervals. printWorkInterval writes every row, using timeToText for missing times and
 * getStyle to show changed times in red.
 */
using System;
using System.Collections.Generic;
using Siberix.Report;
using Siberix.Graphics.Fonts;
using Siberix.Report.Text;
using Siberix.Report.Section;
using Siberix.Graphics;
using Siberix.Report.Grid;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain;
using Fentevo.Application.TA;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Relies on ReportBase for the language lookup and for the header, footer, cell and publish
    /// helpers it calls.
    /// </summary>
    public class DayReport : ReportBase
    {
        private Siberix.Report.Text.Style boldStyle = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.ArialBold(10), Brushes.Black);
        private Siberix.Report.Text.Style boldStyleBig = new Siberix.Report.Text.Style(new ArialBold(12), Brushes.Black);
        private Siberix.Report.Text.Style regularStyle = new Siberix.Report.Text.Style(new Arial(10), Brushes.Black);
        private Siberix.Report.Text.Style regularStyleBig = new Siberix.Report.Text.Style(new Arial(12), Brushes.Black);

        private Siberix.Report.Text.Style boldStyleRed = new Siberix.Report.Text.Style(new ArialBold(10), Brushes.Red);
        private Siberix.Report.Text.Style regularStyleRed = new Siberix.Report.Text.Style(new Arial(10), Brushes.Red);

        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// GetLanguage runs here, before any translation is done; GenerateReport and CreateBody
        /// then translate the title and column headers with reportLang.
        /// </summary>
        public DayReport(string lang)
        {
            // setting translation
            GetLanguage(lang);
        }

        /// <summary>
        /// start only picks the day, because CreateBody cuts it to midnight, so any time of day
        /// gives the same report. reportSubIntervals adds rows for the day's sub-intervals, and
        /// showEventTimes adds raw event times where they differ from the recorded ones.
        /// </summary>
        public string GenerateReport(List<int> userIds, DateTime start, bool reportSubIntervals, bool showEventTimes)
        {

            Siberix.Report.Report report = new Siberix.Report.Report();
            report.Info.Title = TranslatedStrings.Report.Translate(reportLang);
            report.Info.Creator = "Codeks TA";
            report.Info.Copyright = "©2012 Fentevo Codeks TA";

            // create section width all data
            Siberix.Report.Section.ISection section = report.AddSection();
            section.Size = Siberix.Report.PageSize.A4;
            section.Alignment.Horizontal = HorizontalAlignment.Center;
            section.Orientation = Orientation.Portrait;
            section.Spacings.All = 15;
            section.Spacings.Vertical = 26;

            // Создаем заголовок страницы
            CreateSectionHeader(section, start, start, "csm_day_report");
            // Создаем footer
            ReportBase.CreateFooter(section, false, Orientation.Portrait);
            // The body is added after the header and footer are attached to the section.
            CreateBody(userIds, start, reportSubIntervals, showEventTimes, section);

            return PublishReport(report, "DayReport");
        }

        // create body for day report
        private void CreateBody(List<int> userIds, DateTime start, bool reportSubintervals, bool showEventTimes, Siberix.Report.Section.ISection section)
        {
            // таблица с данными
            Siberix.Report.Grid.IGrid grid = section.AddGrid();
            // Six relative widths that sum to 100, one for each header cell below and one for each
            // cell printWorkInterval adds; the three counts must stay in step.
            grid.AddColumn().Width = new Siberix.Report.RelativeWidth(21f);
            grid.AddColumn().Width = new Siberix.Report.RelativeWidth(21f);
            grid.AddColumn().Width = new Siberix.Report.RelativeWidth(20f);
            grid.AddColumn().Width = new Siberix.Report.RelativeWidth(20f);
            grid.AddColumn().Width = new Siberix.Report.RelativeWidth(6f);
            grid.AddColumn().Width = new Siberix.Report.RelativeWidth(12f);
            // бордюры таблицы
            grid.Borders = new Siberix.Report.Borders();
            grid.Borders.Left = new Siberix.Report.Border(Pens.Black);
            grid.Borders.Right = new Siberix.Report.Border(Pens.Black);
            grid.Borders.Corners.TopLeft = new Siberix.Report.Corner(Pens.Black, 5F);
            grid.Borders.Corners.TopRight = new Siberix.Report.Corner(Pens.Black, 5F);
            grid.Borders.Bottom = new Siberix.Report.Border(Pens.Black);

            // заголовок таблицы с данными
            Siberix.Report.Grid.IHeader gridHeader = CreateHeader(grid);
            IRow headerRow = gridHeader.AddRow();
            AddCellToHeader(headerRow, TranslationManager.Translate("mm_user", "User", reportLang));
            AddCellToHeader(headerRow, TranslationManager.Translate("mm_department", "Department", reportLang));
            AddCellToHeader(headerRow, TranslationManager.Translate("mm_start", "Start", reportLang));
            AddCellToHeader(headerRow, TranslationManager.Translate("mm_stop", "Stop", reportLang));
            AddCellToHeader(headerRow, TranslationManager.Translate("ta_total", "Total", reportLang));
            AddCellToHeader(headerRow, TranslationManager.Translate("mm_statistic_name", "Statistic", reportLang));

            // Cutting to the date gives the navigator and GetDayInterval the same calendar day,
            // whatever time the caller passed.
            start = start.Date;
            DateTime end = start.AddDays(1);
            // rowCounter counts printed users, not userIds: skipped users don't advance it, and a
            // user's day row and sub-interval rows all get the same index.
            int rowCounter = 0;
            foreach (var userId in userIds)
            {
                User user = DomainMapper.FentevoObjectCollection<User>.GetIfSet(userId);
                TAWorktimesNavigator navigator = new TAWorktimesNavigator(userId, start);
                // Users that aren't found, or aren't time-attendance users, get no rows at all.
                if (user == null || !user.IsTimeAttendance)
                {
                    continue;
                }
                Worktime workTime = navigator.GetDayInterval(start);
                // The whole-day interval comes first and is flagged as the day master, so its
                // Total column shows DayTotal instead of sumtime.
                printWorkInterval(grid, rowCounter, user, workTime, showEventTimes, true);
                if (reportSubintervals)
                {
                    foreach (Worktime subInterval in navigator.Worktimes)
                    {
                        // Records of type Day or SDay are left out of the sub-interval rows.
                        if (subInterval.master != WorktimesRecordType.Day &&
                            subInterval.master != WorktimesRecordType.SDay)
                        {
                            printWorkInterval(grid, rowCounter, user, subInterval, showEventTimes);
                        }
                    }
                }
                rowCounter++;
            }
        }

        /// <summary>
        /// Adds one grid row with exactly six cells in column order: name, department, start, stop,
        /// total, statistic. i is passed unchanged to every AddCellToRow call.
        /// </summary>
        private void printWorkInterval(IGrid grid, int i, User u, Worktime workTime, bool showEventTimes, bool isDayMaster = false)
        {
            IRow row = grid.AddRow();
            bool isInError = false;
            bool isOutError = false;

            // username
            AddCellToRow(row, i, u.LastAndFirstName, HorizontalAlignment.Center, VerticalAlignment.Center, null);
            // department name
            AddCellToRow(row, i, u.DepartmentName, HorizontalAlignment.Center, VerticalAlignment.Center, null);

            // time in
            // signalize if time is changed
            string columnInData = "";
            // A changed start time gets a leading * and is drawn red through getStyle.
            if (workTime.InChanged) { columnInData = "*"; isInError = true; }
            columnInData += timeToText(workTime.InTime) + " " + workTime.InTimeText;
            // event time
            if (showEventTimes && workTime.EventInTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((workTime.EventInTime - workTime.InTime).TotalMinutes) >= 1)
            {
                // Only reached when event times are requested, the event has a time of day after
                // midnight, and it is at least one minute from InTime. For example, InTime 08:00
                // and EventInTime 07:58 are 2 minutes apart, so the event time is appended as "
                // (*" plus the time plus ")".
                columnInData += " (*" + timeToText(workTime.EventInTime) + ")";
            }
            // черный для чистого
            AddCellToRow(row, i, columnInData, HorizontalAlignment.Left, VerticalAlignment.Center, getStyle(isInError));

            // Окончание периода
            string columnOutData = "";
            if (workTime.OutChanged) { columnOutData = "*"; isOutError = true; }
            columnOutData += timeToText(workTime.OutTime) + " " + workTime.OutTimeText;
            // event time
            if (showEventTimes && workTime.EventOutTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((workTime.EventOutTime - workTime.OutTime).TotalMinutes) >= 1)
            {
                // Same rule as the start column, comparing EventOutTime with OutTime.
                columnOutData += " (*" + timeToText(workTime.EventOutTime) + ")";
            }
            AddCellToRow(row, i, columnOutData, HorizontalAlignment.Left, VerticalAlignment.Center, getStyle(isOutError));

            // суммарное время
            if (isDayMaster)
                AddCellToRow(row, i, DateTimeUtils.FormatTime(workTime.DayTotal), HorizontalAlignment.Left, VerticalAlignment.Center, null);
            else
                AddCellToRow(row, i, DateTimeUtils.FormatTime(workTime.sumtime), HorizontalAlignment.Left, VerticalAlignment.Center, null);

            // статистика
            Statistic stat = DomainMapper.FentevoObjectCollection<Statistic>.GetIfSet(workTime.StatId);
            // Without a matching statistic a blank cell is still added, so the row keeps all six
            // columns.
            if (stat != null)
                AddCellToRow(row, i, stat.Description, HorizontalAlignment.Left, VerticalAlignment.Center, null);
            else
                AddCellToRow(row, i, " ", HorizontalAlignment.Left, VerticalAlignment.Center, null);

        }

        /// <summary>
        /// The default DateTime stands for no time here and prints as --:--; any other value goes
        /// through the FormatTime extension.
        /// </summary>
        private string timeToText(DateTime date)
        {
            string result = "--:--";
            if (date != new DateTime()) result = date.FormatTime();
            return result;
        }

        /// <summary>
        /// Changed times get red 8-point Arial; all others use ReportBase.Arial8Black.
        /// </summary>
        private Siberix.Report.Text.Style getStyle(bool error)
        {
            Siberix.Report.Text.Style st = ReportBase.Arial8Black;
            if (error) st = new Siberix.Report.Text.Style(new Arial(8f), Brushes.Red);
            return st;
        }
    }
}
