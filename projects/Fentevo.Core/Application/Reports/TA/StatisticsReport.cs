/*
 * Builds a landscape A4 PDF period-statistics report with Siberix and returns the generated file
 * name. GenerateReport lays out a title header, a repeating footer, and a main grid with four
 * fixed columns (personal ID, user, department, period saldo) and up to 31 day columns. It calls
 * CreateUserEntry once per user id, in list order, to add two rows per user. Then it adds a legend
 * through CreateLegend and publishes the file. The language and text styles set in the constructor
 * are shared by every method, so all headings, user rows and legend use the same translation and
 * fonts.
 */
using Siberix.Report;
using Siberix.Report.Section;
using Siberix.Report.Paragraph;
using Siberix.Report.Text;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;
using Siberix.Report.Grid;
using Fentevo.Domain;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Fentevo.FentevoLib.Translations;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Siberix.Report.Shapes;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain.TA;
using Fentevo.Application.TA.DataTypes;


namespace Fentevo.Application.Reports.TA
{
    public class StatisticsReport
    {
        /// <summary>
        /// Used only to record a failure of report.Publish.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Chosen once in the constructor and passed to every translation call in the report.
        /// </summary>
        private string reportLang;
        #region private styles
        /// <summary>
        /// These styles are created in the constructor and shared by the header, user rows and
        /// legend. All are Arial 8 except the section header (bold 12) and the small style (6).
        /// </summary>
        private Style grayregularStyle = null;
        private Style cellTextRegular = null;
        private Style cellTextBold = null;
        private Style sectionHeaderStyle = null;
        private Style cellTextRegularGray = null;
        private Style cellTextBoldGray = null;
        #endregion
        private Style smallregularStyle = null;


        public StatisticsReport(string lang) {
            // Falls back to "en" when the DefaultLanguage setting is null; the setting is read
            // twice, once for the test and once for the value.
            reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");
            // A non-empty lang argument overrides the setting, so passing null or "" keeps the
            // configured default.
            if (!string.IsNullOrEmpty(lang)) {
                reportLang = lang;
            }
            grayregularStyle = new Style(new Siberix.Graphics.Fonts.Arial(8), Brushes.LightGray);
            cellTextRegular = new Style(new Siberix.Graphics.Fonts.Arial(8), Brushes.Black);
            cellTextBold = new Style(new Siberix.Graphics.Fonts.ArialBold(8), Brushes.Black);
            sectionHeaderStyle = new Style(new Siberix.Graphics.Fonts.ArialBold(12), Brushes.Black);
            cellTextRegularGray = new Style(new Siberix.Graphics.Fonts.Arial(8), Brushes.Gray);
            cellTextBoldGray = new Style(new Siberix.Graphics.Fonts.ArialBold(8), Brushes.Gray);
            smallregularStyle = new Style(new Siberix.Graphics.Fonts.Arial(6), Brushes.Black);
        }

      
        public string GenerateReport(List<int> userIds, DateTime start, DateTime stop, bool predictWorktime)
        {
            Report report = new Report();

            // Set report information

            report.Info.Title = TranslatedStrings.Report.Translate(reportLang);
            report.Info.Creator = "Codeks TA";
            report.Info.Copyright = "©2012 Fentevo Codeks TA";

            // Create section
            Siberix.Report.Section.ISection s = report.AddSection();
            // The existing note says A4 is the default; Orientation below turns it to landscape.
            s.Size = PageSize.A4; // A4 - 210 mm x 297 mm; by default                        
            s.Alignment.Horizontal = Siberix.Report.HorizontalAlignment.Center;
            s.Orientation = Orientation.Landscape;
            s.Spacings.All = 15;
            s.Spacings.Vertical = 15;


            DateTime start2 = start;
            DateTime stop2 = stop;

            // Create section header
            Siberix.Report.Section.IHeader hdr = s.AddHeader();

            // Single-column grid holding one shaded, bordered title cell.
            IGrid g2 = hdr.AddGrid(15, 15);
            g2.Width = new RelativeWidth(96.46f);
            g2.AddColumn();
            IRow row2 = g2.AddRow();


            // First cell
            ICell userCell = row2.AddCell();
            userCell.Borders = new Borders(Pens.Black, 2);
            userCell.Background = new Background(Brushes.LightGray);

            userCell.Paddings.All = 5;
            userCell.Alignment = new Alignment(Siberix.Report.HorizontalAlignment.Center, Siberix.Report.VerticalAlignment.Middle);

            // First cell text
            IText firstCellTextP = userCell.AddText();
            firstCellTextP.Style = sectionHeaderStyle;
            // The title is shown on the first page only, while the footer below repeats on every
            // page.
            hdr.Repeat = false;

            // Title shows the translated report name followed by the start and stop dates in the
            // current culture's short date form.
            firstCellTextP.AddContent(TranslatedStrings.PeriodStatReport.Translate(reportLang) + " (" + start2.ToShortDateString() + " - " + stop2.ToShortDateString() + ")");



            Siberix.Report.Section.IFooter ftr = s.AddFooter();
            ftr.Repeat = true;

            // Gray rule across the footer from x 15 to x 827; the page number is right-aligned at
            // the same right edge.
            Siberix.Report.Shapes.ILine l1 = ftr.Shapes.AddLine();
            l1.Pen = new Pen(Colors.LightGray, 1);
            l1.X1 = 15;
            l1.X2 = 827;
            l1.Y1 = 0;
            l1.Y2 = 0;

            IText curTime = ftr.AddText(15, 0);
            curTime.Spacings.All = 10;
            curTime.Style = grayregularStyle;

            // Print time is taken from DateTime.Now at generation, not from the reported period.
            curTime.AddContent("Codeks TA, " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + "");

            IPageNumber pgn = ftr.AddPageNumber(827, 0);
            pgn.Style = grayregularStyle;
            pgn.Template = "{0}|{1}";
            pgn.Alignment = NumberAlignment.Right;

            // Create main grid
            Siberix.Report.Grid.IGrid mainGrid = s.AddGrid();

            // Create header
            Siberix.Report.Grid.IColumn c;
            #region Mainheader cols
            // 35 columns are 4 fixed plus 31 day columns. The fixed widths 6+9+9+8 total 32, and
            // the 31 day columns share 68 (about 2.19 each), so the relative widths add up to 100.
            for (int x = 0; x < 35; x++)
            {
                c = mainGrid.AddColumn();
                float dd01 = 68 / 31.0F;
                if (x == 0) { dd01 = 6F; }
                if (x == 1) { dd01 = 9F; }
                if (x == 2) { dd01 = 9F; }
                if (x == 3) { dd01 = 8F; }
                c.Width = new RelativeWidth(dd01);
            }

            #endregion

            Siberix.Report.Grid.IHeader th = mainGrid.AddHeader();
            // Column headings repeat on each page the main grid spans.
            th.Repeat = true;
            Siberix.Report.Grid.IRow tRow;
            tRow = th.AddRow();
            ICell tCell = null;
            IText cText = null;

            // All statistics are loaded once; the legend later keeps only those with ShowInMenus
            // set.
            List<Statistic> allStats = StatisticsRepository.GetAll();


            //Add Dynamic, date columns to headers
            DateTime tmpDate = start2;
            // Cells 0–3 are fixed headings; from x = 4, each cell is one day starting at start2,
            // labelled by its position in the period rather than by day of month. For example,
            // start on the 10th and stop on the 12th gives labels "1.", "2.", "3.", then the loop
            // breaks.
            for (int x = 0; x < 35; x++)
            {
                tCell = tRow.AddCell();
                tCell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
                // Only the user column is shaded, matching the shading of the name cell in each
                // user row.
                if (x == 1) { tCell.Background = new Background(Brushes.LightGray); }
                tCell.Paddings.All = 2;
                cText = tCell.AddText();
                cText.Style = cellTextBold;
               
                if (x == 0)
                    cText.AddContent(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang));
                else if (x == 1)
                    cText.AddContent(TranslationManager.Translate("mm_user", "User", reportLang));
                else if (x == 2)
                    cText.AddContent(TranslationManager.Translate("mm_department", "Department", reportLang));
                else if (x == 3)
                {
                    tCell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
                    cText.AddContent(TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang));
                }
                else
                {
                    tCell.Alignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Middle);
                    // Saturday and Sunday headings use bold gray to set weekends apart.
                    if (tmpDate.DayOfWeek == DayOfWeek.Sunday || tmpDate.DayOfWeek == DayOfWeek.Saturday)
                    {
                        cText.Style = cellTextBoldGray;
                    }
                    else
                    {
                        cText.Style = cellTextRegular;
                    }
                    cText.AddContent((x-3).ToString() + ".");
                    // The loop stops at the column whose date equals stop2. If that date is never
                    // reached, it ends after 31 day columns, which bounds how many days can be
                    // shown.
                    if (tmpDate.Date != stop2) { tmpDate = tmpDate.AddDays(1); } else { break; }
                }
            }

            // Users appear in the order of userIds; each one adds two rows to mainGrid.
            foreach (int uId in userIds)
            {
                CreateUserEntry(uId, allStats, mainGrid, start2, stop2, predictWorktime);
            }




            Siberix.Report.Grid.IGrid g5 = s.AddGrid();
            Siberix.Report.Grid.IColumn cx = g5.AddColumn();

            Siberix.Report.Grid.IRow rowx = g5.AddRow();
            Siberix.Report.Grid.ICell cellx = rowx.AddCell();
            cellx.Paddings.Top = 15;

            // The legend is placed in a nested grid inside a padded single-cell grid below the
            // main grid, so it starts 15 units under the user rows.
            CreateLegend(allStats.Where(st => st.ShowInMenus == true).ToList(), cellx.AddGrid());
            string dl = JReport.GetReportPath();

            // A trailing separator is added only to a non-empty path; with an empty path the file
            // name is used alone.
            if(dl != string.Empty){
                dl = Fentevo.FentevoLib.Utils.JDirectory.IncludeTrailingPathSeparator(dl);
            }

            // A new GUID gives each report its own name. A publish error is logged as a duplicate
            // PDF file.
            string fn = "StatisticReport_" + Guid.NewGuid().ToString("N") + ".pdf";
            try
            {
                // If Publish throws, the exception is only logged, and the name is still returned
                // to the caller.
                report.Publish(Path.Combine(dl, fn), FileFormat.Pdf);
            }
            catch (Exception e) {
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.PdfDuplicateFile, "GenerateReport", e);
            }

            // Returns only the file name, without the report directory.
            return fn;
        }

       

        /// <summary>
        /// Adds one user's two rows. The first holds the fixed columns plus statistic icons per
        /// day; the second holds the daily worked-time totals. Day columns advance with the same
        /// stop rule as the header loop in GenerateReport, so each day stays under its heading.
        /// </summary>
        private void CreateUserEntry(int UserId, List<Statistic> allstats, Siberix.Report.Grid.IGrid mainGrid, DateTime Start, DateTime Stop, bool predictWorktime) {
            
            #region User info creation;
            Siberix.Report.Grid.IRow row1 = mainGrid.AddRow();

            Siberix.Report.Grid.IRow row2 = mainGrid.AddRow();

            ICell columnCell = null;
            IText columnText = null;
            ICell columnCell2 = null;
            IText columnText2 = null;

            // Keeps a user's two rows on the same page.
            row1.KeepWithNext = true;

            User user = UsersRepository.GetUser(UserId);
            // Attendance data supplies both the period saldo for column 3 and the work intervals
            // grouped by day below.
            UserAttendanceData data = TAUtils.GetUserAttendanceData(user,Start,Stop,predictWorktime,null,null,true);
            #region Fixed user columns creation
            DateTime tstart = Start;
            DateTime tstop = Stop;
            DateTime tmpDate = tstart;
            for (int x = 0; x < 35; x++)
            {
                columnCell = row1.AddCell();
                columnCell.Paddings = new Paddings(2, 0);
                columnCell.Borders.Top = new Border(Pens.Gray);




                // The second row gets a cell in every column so its cells stay aligned under the
                // first row.
                columnCell2 = row2.AddCell();
                columnCell2.Paddings.Left = 0;
                columnCell2.Paddings.Right = 0;


                columnText = columnCell.AddText();
                columnText.Style = cellTextRegular;
                if (x == 0)
                {
                    // The cell is left empty when the personal ID is an empty string; the
                    // department in column 2 follows the same rule.
                    if (user.PersonalId != string.Empty)
                    {
                        columnText.Spacings.Top = 1;
                        columnText.AddContent(user.PersonalId);
                    }
                }
                else if (x == 1)
                {
                    columnCell.Background = new Background(Brushes.LightGray);
                    columnText.Spacings.Top = 1;
                    columnText.AddContent(user.Lastname + " " + user.Firstname);
                    columnCell2.Background = new Background(Brushes.LightGray);
                }
                else if (x == 2)
                {
                    if (user.DepartmentName != string.Empty)
                    {
                        columnText.Spacings.Top = 1;
                        columnText.AddContent(user.DepartmentName);
                    }
                }
                else if (x == 3)
                {
                    columnCell.Paddings.Right = 5;
                    columnCell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Top);
                    columnText.Spacings.Top = 1;
                    // Period saldo is formatted with the minutes overload, e.g. 125 gives "02:05".
                    columnText.AddContent(formatTime(data.periodSaldo));
                }
                else
                {

                    List<int> addedHolidayImages = new List<int> { };
                    int dTime = 0;
                    // Only intervals starting on this column's date, with a statistic id above
                    // zero and of type Worktime or Worktime2, count. Each adds its statistic id
                    // for icons and its DayTotal to the day's total.
                    foreach (Fentevo.Domain.TA.Worktime item in data.WorkIntervals.Where(w =>
                        w.startDay.Date == tmpDate.Date &&
                        w.StatId > 0 &&
                        (w.master == WorktimesRecordType.Worktime || w.master == WorktimesRecordType.Worktime2)))
                    {
                        addedHolidayImages.Add(item.StatId);
                        dTime += item.DayTotal;
                    }

                    columnCell.Alignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Top);

                    // Each statistic shows one icon per day even if several intervals share it;
                    // ids not found or without an icon name or image add nothing.
                    foreach (int t in addedHolidayImages.Distinct())
                    {
                        Statistic s = StatisticsRepository.GetById(t);
                        if (s != null)
                        {
                            if (!string.IsNullOrEmpty(s.IconName))
                            {
                                Siberix.Graphics.Image img = StatisticsRepository.GetIconImage(s.IconName);
                                if (img != null)
                                {
                                    Siberix.Report.IImage c2x = columnCell.AddImage(img);
                                    c2x.Spacings.Top = 2;
                                    c2x.Width = new DirectWidth(8);
                                    c2x.Height = new DirectHeight(8);
                                }
                            }
                        }
                    }

                    columnText2 = columnCell2.AddText();
                    columnText2.Spacings.Top = 1;
                    columnText2.Style = smallregularStyle;
                    columnCell2.Alignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Top);
                    // The day total is printed even when zero, giving "00:00".
                    columnText2.AddContent(formatTime(dTime));

                    // Returns from the method at the stop date, so no cells are added past the
                    // last day column.
                    if (tmpDate.Date != tstop) { tmpDate = tmpDate.AddDays(1); } else { return; }
                }
            }



            #endregion
            #endregion

        }
        /// <summary>
        /// Shows only hour and minute; the date part and seconds are dropped.
        /// </summary>
        private string formatTime(DateTime time){
            return string.Format("{0:00}:{1:00}", time.Hour, time.Minute);
        }
        /// <summary>
        /// Integer division truncates toward zero, so a value between -1 and -59 would lose its
        /// sign. For -30, 30 / 60 gives 0, so "-" is prefixed to give "-00:30". For -90, -1 already
        /// carries the sign and the result is "-01:30".
        /// </summary>
        private string formatTime(int minutes){
            if (minutes < 0 && minutes > -60) { 
                return "-" + string.Format("{0:00}:{1:00}", minutes / 60, Math.Abs(minutes % 60));
            }
            else {
                return string.Format("{0:00}:{1:00}", minutes / 60, Math.Abs(minutes % 60));
            }
        }
        /// <summary>
        /// Creates  the legend of  the report
        /// </summary>        
        private void CreateLegend(List<Statistic> allstats, Siberix.Report.Grid.IGrid grid) 
        {
            // The legend is a bordered 12-column grid: six pairs of a narrow icon column (width 2)
            // and a wide text column (width 6).
            grid.Borders = new Borders(Pens.Black, 2);

            Siberix.Report.Grid.IColumn gr;
            Siberix.Report.Grid.IRow row = null;
            Siberix.Report.Grid.ICell cell = null;
            Siberix.Report.Text.IText text = null;
            Siberix.Report.IImage image = null;
            Siberix.Graphics.Image imgx = null;

            // Create colums
            for (int i = 0; i < 12; i++)
            {
                gr = grid.AddColumn();
                if(i % 2 == 0)
                    gr.Width = new RelativeWidth(2f);
                else
                    gr.Width = new RelativeWidth(6f);
            }

            // Create rows



            row = grid.AddRow();
            cell = row.AddCell();
            cell.Paddings.All = 3;
            // The title cell spans all 12 columns.
            cell.ColSpan = 12;
            cell.Alignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Middle);
            text = cell.AddText();
            text.Style = cellTextBold;
            text.AddContent(TranslatedStrings.Legend.Translate(reportLang));

            row = grid.AddRow();


            // Each statistic fills one icon cell and one text cell, and a new row starts every six
            // statistics; for example, 8 statistics fill one row with six pairs and another with
            // two.
            for (int i = 0; i < allstats.Count; i++)
            {
                if (i % 6 == 0)
                    row = grid.AddRow();

                cell = row.AddCell();
                cell.Paddings.All = 2;
                cell.Paddings.Right = 5;
                cell.Alignment = new Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);


                // Add image

                if (allstats[i].IconName != null) {

                    if (!string.IsNullOrEmpty(allstats[i].IconName))
                    {
                        imgx = StatisticsRepository.GetIconImage(allstats[i].IconName);
                        if (imgx != null)
                        {
                            image = cell.AddImage(imgx);
                            image.Width = new DirectWidth(8);
                            image.Height = new DirectHeight(8);
                        }
                    }
                }
                cell = row.AddCell();
                cell.Alignment = new Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
                cell.Paddings.All = 2;

                // Add cell text

                text = cell.AddText();
                text.Style = cellTextRegular;
                text.AddContent(allstats[i].Description);


            }



        }



    }
}
