/*
 * Builds a PDF-style leave report with one grid row per user, showing balance, period sum,
 * current-year leave and carried-over leave, followed by a totals row. GenerateReport sets up one
 * A4 portrait section and fills it in a fixed order: the header, then the body from
 * CreateReportBody, then the footer. The body grid's seven columns come from createBodyGrid, and
 * each row must add exactly seven cells to match them. Per-user figures come from
 * TAUtils.GetUserAttendanceData and are summed into local totals while the rows are written.
 */
namespace Fentevo.Application.Reports.TA
{
    using System;
    using System.Collections.Generic;

    using Fentevo.Application.Repositories;
    using Fentevo.Application.TA;
    using Fentevo.Application.TA.DataTypes;
    using Fentevo.Domain;
    using Fentevo.FentevoLib;
    using Fentevo.FentevoLib.Logger;
    using Fentevo.FentevoLib.Translations;
    using Fentevo.FentevoLib.Utils;

    using Siberix.Graphics;
    using Siberix.Graphics.Fonts;
    using Siberix.Report;
    using Siberix.Report.Grid;
    using Siberix.Report.Section;
    using Siberix.Report.Text;

    public class LeaveReport : ReportBase
    {
        /// <summary>
        /// Static, so it is resolved once per process and shared by every instance; later
        /// constructors skip the lookup once it is set.
        /// </summary>
        private static string WebRoot = null;
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        private Style grayregularStyle = null;
        private Style cellTextRegular = null;
        private Style cellTextBold = null;
        private Style sectionHeaderStyle = null;
        private Style cellTextRegularGray = null;
        private Style cellTextBoldGray = null;

        public LeaveReport(string lang)
        {
            // The language comes from the DefaultLanguage setting, or "en" when that setting is
            // null; a non-empty lang argument below overrides both.
            reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");
            if (lang != null && lang != string.Empty)
            {
                this.reportLang = lang;
            }

            if (WebRoot == null)
            {
                WebRoot = System.Configuration.ConfigurationManager.AppSettings["WebRoot"];
                if (WebRoot == null)
                {
                    // Fallback when the app settings have no WebRoot key: a "WebRoot/" folder next
                    // to the executing assembly.
                    WebRoot = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "WebRoot/");
                }
            }

            this.grayregularStyle = new Style(new Arial(8f), Brushes.LightGray);
            this.cellTextRegular = new Style(new Arial(8f), Brushes.Black);
            this.cellTextBold = new Style(new ArialBold(8f), Brushes.Black);
            this.sectionHeaderStyle = new Style(new Arial(25f), Brushes.Black);
            this.cellTextRegularGray = new Style(new Arial(8f), Brushes.Gray);
            this.cellTextBoldGray = new Style(new ArialBold(8f), Brushes.Gray);

            // This style is static, so every construction replaces the one shared instance; the
            // footer text and page number draw with it.
            LeaveReport.smallregularStyle = new Style(new Arial(6f), Brushes.Black);
        }

        /// <summary>
        /// Sections are added in order: header, body, footer; PublishReport's string result is
        /// returned unchanged.
        /// </summary>
        public string GenerateReport(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool predictWorktime)
        {            
            Report report = new Report();
            report.Info.Title = TranslatedStrings.Report.Translate(reportLang);
            report.Info.Creator = "Codeks TA";
            report.Info.Copyright = "©2012 Fentevo Codeks TA";

            var section = report.AddSection();
            section.Size = PageSize.A4;
            section.Alignment.Horizontal = HorizontalAlignment.Center;
            section.Orientation = Orientation.Portrait;
            section.Spacings.All = 15;
            section.Spacings.Vertical = 26;

            CreateSectionHeader(section, dateFrom, dateTo, "csm_leave_report");
            // The date range and predictWorktime are passed through to the attendance calculation
            // for every user.
            CreateReportBody(section, userIds, dateFrom, dateTo, predictWorktime);            
            CreateSectionFooter(section, dateFrom, dateTo);

            return PublishReport(report, "LeaveReport");
        }

        private void CreateReportBody(ISection section, List<int> userIds, DateTime dateFrom, DateTime dateTo, bool predictWorktime)
        {
            var bodyGrid = this.createBodyGrid(section);

            var bodyheader = bodyGrid.AddRow();
            bodyGrid.Borders = new Borders();
            bodyGrid.Borders.Left = new Border(Pens.Black);
            bodyGrid.Borders.Right = new Border(Pens.Black);
            bodyGrid.Borders.Corners.TopLeft = new Corner(Pens.Black, 5);
            bodyGrid.Borders.Corners.TopRight = new Corner(Pens.Black, 5);
            bodyGrid.Borders.Bottom = new Border(Pens.Black);
            
            // The header row's seven cells match the seven columns that createBodyGrid declares.
            var header = CreateHeader(bodyGrid);
            bodyheader = header.AddRow();
            AddCellToHeader(bodyheader, TranslationManager.Translate("mm_user", "Uporabnik", reportLang));
            AddCellToHeader(bodyheader, TranslationManager.Translate("mm_department", "Department", reportLang));
            AddCellToHeader(bodyheader, TranslationManager.Translate("mm_subunit", "Subunit", reportLang));
            AddCellToHeader(bodyheader, TranslationManager.Translate("am_stat_totalsaldo", "Saldo", reportLang));
            AddCellToHeader(bodyheader, TranslationManager.Translate("ta_sum", "Skupaj", reportLang));
            AddCellToHeader(bodyheader, TranslationManager.Translate("mm_leave", "Leave", reportLang));
            AddCellToHeader(bodyheader, TranslationManager.Translate("mm_old_leave", "Old Leave", reportLang));

            // counter counts only users that were actually rendered, because it is incremented
            // inside the null check below.
            int counter = 0, freeleavesum, oldleavesum;
            int freeLeaveSum = 0, oldLeaveSum = 0, usedFreeLeaveSum = 0, usedOldLeaveSum = 0, maxFreeLeaveSum = 0;

            foreach (int userId in userIds)
            {
                // Ids that resolve to no user are skipped, producing no row and adding nothing to
                // the totals.
                var user = UsersRepository.GetUserIfSet(userId); 
                if (user != null)
                {
                    UserAttendanceData data = TAUtils.GetUserAttendanceData(user, dateFrom, dateTo, predictWorktime, null, null, true);
                    // A user counts as new when their TA start year equals the current calendar
                    // year, regardless of the dateFrom/dateTo range.
                    bool newUser = user.TAStartDate.Year == DateTime.Today.Year;

                    bodyheader = bodyGrid.AddRow();
                    AddCellToRow(bodyheader, counter, user.LastAndFirstName);
                    AddCellToRow(bodyheader, counter, user.DepartmentName);
                    AddCellToRow(bodyheader, counter, user.SubunitName);
                    AddCellToRow(bodyheader, counter, DateTimeUtils.FormatTime(data.UserYearData.TotalSaldo));

                    AddCellToRow(bodyheader, counter, DateTimeUtils.FormatTime(data.periodSum));

                    // Remaining leave equals granted minus used. For example, LeaveDays 25 with
                    // UsedLeaveDays 10 gives 15.
                    freeleavesum = data.UserYearData.LeaveDays - data.UserYearData.UsedLeaveDays;
                    oldleavesum = data.UserYearData.OldLeaveDays - data.UserYearData.UsedOldLeaveDays;

                    if (newUser)
                    {
                        // For new users the denominator is TotalLeaveDays when it is positive,
                        // otherwise LeaveDays. With 15 remaining and TotalLeaveDays 30, the cell
                        // reads "15/30".
                        AddCellToRow(bodyheader, counter, freeleavesum.ToString() + "/" + (data.UserYearData.TotalLeaveDays > 0 ? data.UserYearData.TotalLeaveDays : data.UserYearData.LeaveDays));
                    }
                    else
                    {
                        AddCellToRow(bodyheader, counter, freeleavesum.ToString() + "/" + data.UserYearData.LeaveDays);
                    }                    

                    // The old-leave cell uses the same remaining/granted form as the leave cell,
                    // for example "3/5".
                    AddCellToRow(bodyheader, counter, oldleavesum.ToString() + "/" + data.UserYearData.OldLeaveDays);

                    usedOldLeaveSum += data.UserYearData.UsedOldLeaveDays;
                    oldLeaveSum += data.UserYearData.OldLeaveDays;
                    usedFreeLeaveSum += data.UserYearData.UsedLeaveDays;

                    // The remaining total is built from LeaveDays for every user, while the max
                    // total follows the same denominator rule as the per-user cell. Example: user
                    // A (not new) has 25 granted and 10 used; user B (new) has LeaveDays 10, 2
                    // used and TotalLeaveDays 20. The totals row then shows 23/45.
                    if (newUser)
                    {
                        freeLeaveSum += data.UserYearData.LeaveDays;
                        maxFreeLeaveSum += data.UserYearData.TotalLeaveDays > 0 ? data.UserYearData.TotalLeaveDays : data.UserYearData.LeaveDays;
                    }
                    else
                    {
                        freeLeaveSum += data.UserYearData.LeaveDays;
                        maxFreeLeaveSum += data.UserYearData.LeaveDays;
                    }

                    counter++;
                }
            }

            //TOTAL
            bodyheader = bodyGrid.AddRow();
            // The first five cells are blank so that the two totals line up under the Leave and
            // Old Leave columns.
            AddCellToRow(bodyheader, counter, " ");
            AddCellToRow(bodyheader, counter, " ");
            AddCellToRow(bodyheader, counter, " ");
            AddCellToRow(bodyheader, counter, " ");
            
            AddCellToRow(bodyheader, counter, " ");
            AddCellToRow(bodyheader, counter, (freeLeaveSum - usedFreeLeaveSum).ToString() + "/" + maxFreeLeaveSum);
            AddCellToRow(bodyheader, counter, (oldLeaveSum - usedOldLeaveSum).ToString() + "/" + oldLeaveSum);
        }

        private void CreateSectionFooter(ISection section, DateTime fromTime, DateTime toTime)
        {
            // Repeat is set so that the footer is drawn on every page, not only the first.
            var footer = section.AddFooter();
            footer.Repeat = true;

            var line = footer.Shapes.AddLine();
            line.X1 = 15;
            // The rule runs from x 15 to 581, framing the footer text at x 15 and the page number
            // right-aligned at x 580.
            line.X2 = 581;
            line.Y1 = 0;
            line.Pen = new Pen(Colors.LightGray, 1);

            var text = footer.AddText(15, 0);
            text.Spacings.All = 10;
            text.Style = smallregularStyle;
            text.AddContent(TranslationManager.Translate("ta_period", "Period", reportLang) + ": " + fromTime.ToShortDateString() + " - " + toTime.ToShortDateString());

            var pn = footer.AddPageNumber(580, 0);
            // The template has two placeholders that the page-number element fills.
            pn.Template = "{0}|{1}";
            pn.Alignment = NumberAlignment.Right;
            pn.Style = smallregularStyle;

            // Placed at y 7, under the period line, this shows the date the report was generated,
            // not a date from the reported range.
            text = footer.AddText(15, 7);
            text.Style = smallregularStyle;
            text.AddContent(DateTime.Now.ToShortDateString());
        }

        /// <summary>
        /// The relative widths 23, 23, 23, 7, 7, 7 and 10 add up to 100. The three text columns
        /// take most of the width and the four numeric columns share the rest.
        /// </summary>
        private IGrid createBodyGrid(ISection section)
        {
            var bodyGrid = section.AddGrid();
            // A row is added to the grid before its columns are defined.
            var bodyheader = bodyGrid.AddRow();
            bodyGrid.AddColumn().Width = new RelativeWidth(23);
            bodyGrid.AddColumn().Width = new RelativeWidth(23);
            bodyGrid.AddColumn().Width = new RelativeWidth(23);
            bodyGrid.AddColumn().Width = new RelativeWidth(7);
            bodyGrid.AddColumn().Width = new RelativeWidth(7);
            bodyGrid.AddColumn().Width = new RelativeWidth(7);
            bodyGrid.AddColumn().Width = new RelativeWidth(10);

            return bodyGrid;
        }


    }
}
