/*
 * Builds an A4 PDF report of one timetable and returns the generated file name, or null on
 * failure. GenerateReport sets up the document, the page header and the repeating footer, loads
 * the timetable by id and passes it to CollectHeaderInformation and CollectIntervals before
 * publishing. CollectHeaderInformation turns the night-work bounds and the per-day minute counts
 * into times for CreateHeader, which fills the main grid's repeating header. CollectIntervals
 * turns each interval into display strings for CreateTimetableEntry, which adds one grid row and
 * calls CreateCellGrid for the colour swatch and name. All these rows share one 13-column layout,
 * so each row builder's cells and column spans must add up to 13.
 */
using System;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.FentevoLib.Utils;
using Siberix.Report;
using Siberix.Graphics;
using Siberix.Report.Text;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Shapes;
using Fentevo.FentevoLib.Logger;
using Siberix.Graphics.Images;
using Siberix.Graphics.Fonts;
using System.Drawing;
using System.IO;
using Fentevo.Application.Managers;
using IntervalTypesCollection = Fentevo.Application.Repositories.IntervalTypesCollection;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Each instance fixes one report language and one set of text styles in its constructor. Every
    /// call to GenerateReport builds a new report object and writes a new file.
    /// </summary>
    public class TimetableReport
    {
        /// <summary>
        /// Shared logger, used by both catch blocks in GenerateReport and by the colour parse in
        /// CreateCellGrid.
        /// </summary>
        IMessageLog lm = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// These styles stay null until the constructor assigns them, and every row builder reads
        /// them, so the report methods depend on the constructor having run.
        /// </summary>
        Siberix.Report.Text.Style smallregularStyle = null;
        Siberix.Report.Text.Style cellTextRegular = null;
        Siberix.Report.Text.Style cellTextBold = null;
        Siberix.Report.Text.Style sectionHeaderStyle = null;
        Siberix.Report.Text.Style cellTextRegularGray = null;
        Siberix.Report.Text.Style cellTextBoldGray = null;
        /// <summary>
        /// This style and the next use 7-point Arial, bold and regular, both black. They are used
        /// for the small labels and times in the grid header and the colour swatch.
        /// </summary>
        Siberix.Report.Text.Style size6BoldBlk = null;
        Siberix.Report.Text.Style size6Blk = null;

        /// <summary>
        /// Language code passed to every Translate call in this class.
        /// </summary>
        string reportLang;

        public TimetableReport(string lang)
        {
            // Uses the stored default language when the setting exists and "en" when it returns
            // null. An empty stored value is kept as an empty string.
            reportLang = (SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage"));
            // The argument overrides the setting only when it holds text. Null or "" keeps the
            // value chosen above.
            if (lang != null && lang != string.Empty)
            {
                reportLang = lang;
            }

            // Light gray 9-point style used for the page timestamp, the footer text and the page
            // number.
            smallregularStyle = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.Arial(9), Siberix.Graphics.Brushes.LightGray);
            cellTextRegular = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.Arial(9), Siberix.Graphics.Brushes.Black);
            cellTextBold = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.ArialBold(9), Siberix.Graphics.Brushes.Black);
            sectionHeaderStyle = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.ArialBold(12), Siberix.Graphics.Brushes.Black);
            cellTextRegularGray = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.Arial(8), Siberix.Graphics.Brushes.Gray);
            cellTextBoldGray = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.ArialBold(8), Siberix.Graphics.Brushes.Gray);
            size6BoldBlk = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.ArialBold(7), Siberix.Graphics.Brushes.Black);
            size6Blk = new Siberix.Report.Text.Style(new Siberix.Graphics.Fonts.Arial(7), Siberix.Graphics.Brushes.Black);
        }

        /// <summary>
        /// Returns the file name only, without the directory. Returns null if building or
        /// publishing the report throws.
        /// </summary>
        public string GenerateReport(int timetableId)
        {
            // Ends up as either the published file name or null.
            string result;
            try
            {
                lm.LogMessage(Message.DEBUG_MESSAGE, "Generate Report IN");
                lm.LogMessage(Message.DEBUG_MESSAGE, "Received timetable index " + timetableId.ToString());

                Siberix.Report.Report report = new Siberix.Report.Report();

                // Document metadata; only the title is translated.
                report.Info.Title = TranslatedStrings.Report.Translate(reportLang);
                report.Info.Creator = "Fentevo Codeks";
                report.Info.Copyright = "©2012 Fentevo d.o.o.";

                Siberix.Report.Section.ISection section = report.AddSection();
                section.Size = Siberix.Report.PageSize.A4;
                section.Alignment.Horizontal = HorizontalAlignment.Center;
                section.Orientation = Orientation.Portrait;
                section.Spacings.All = 15;
                section.Spacings.Vertical = 15;

                Siberix.Report.Section.IHeader header = section.AddHeader();

                // One-column header grid with two rows: the translated report title, then the
                // creation time.
                IGrid headerGrid = header.AddGrid(15, 15);
                headerGrid.Width = new RelativeWidth(96.46f);
                IColumn headerGridColumn = headerGrid.AddColumn();

                IRow headerRow = headerGrid.AddRow();

                ICell headerCell1 = headerRow.AddCell();
                headerCell1.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

                IText headerText1 = headerCell1.AddText();
                headerText1.Style = sectionHeaderStyle;
                // The page header is drawn only on the first page. The same setting is applied
                // again below without change.
                header.Repeat = false;
                headerText1.AddContent(TranslationManager.Translate("mm_TimetableReport", null, reportLang));

                headerRow = headerGrid.AddRow();
                ICell headerCell2 = headerRow.AddCell();
                headerCell2.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

                IText headertext2 = headerCell2.AddText();
                headertext2.Style = smallregularStyle;
                header.Repeat = false;
                // Uses local time with the current culture's short date and time formats.
                headertext2.AddContent(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());

                // footer
                IFooter footer = section.AddFooter();
                // Unlike the page header, the footer repeats on every page.
                footer.Repeat = true;

                // A light gray rule at the top of the footer, from x 15 to x 581, separating it
                // from the body.
                ILine footerline = footer.Shapes.AddLine();
                footerline.Pen = new Siberix.Graphics.Pen(Colors.LightGray, 1);
                footerline.X1 = 15;
                footerline.X2 = 581;
                footerline.Y1 = 0f;
                footerline.Y2 = 0f;

                IText footerText = footer.AddText(15, 0);
                footerText.Spacings.All = 10;
                footerText.Style = smallregularStyle;
                footerText.AddContent("Fentevo Codeks " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());


                // The template has two placeholders that the library fills, joined by a bar, and
                // the number is right-aligned.
                IPageNumber pagenumber = footer.AddPageNumber(827, 0);
                pagenumber.Style = smallregularStyle;
                pagenumber.Template = "{0}|{1}";
                pagenumber.Alignment = NumberAlignment.Right;

                // main grid to insert series of tables
                IGrid mainGrid = section.AddGrid();

                IColumn mainGridColumn = null;
                // Relative widths: columns 0 to 6 get 12, 7, 5, 7, 3, 7 and 3, and columns 7 to 12
                // get 3 each. That is 62 in total, so column 0 takes 12/62 of the width.
                // CreateHeader and CreateTimetableEntry both lay their cells out across exactly
                // these 13 columns.
                for (int i = 0; i < 13; i++)
                {
                    mainGridColumn = mainGrid.AddColumn();
                    mainGridColumn.Width = new RelativeWidth(3);
                    if (i == 0) mainGridColumn.Width = new RelativeWidth(12);
                    if (i == 1) mainGridColumn.Width = new RelativeWidth(7);
                    if (i == 2) mainGridColumn.Width = new RelativeWidth(5);
                    if (i == 3) mainGridColumn.Width = new RelativeWidth(7);
                    if (i == 4) mainGridColumn.Width = new RelativeWidth(3);
                    if (i == 5) mainGridColumn.Width = new RelativeWidth(7);
                    if (i == 6) mainGridColumn.Width = new RelativeWidth(3);
                }

                // The grid header repeats on each page the main grid spans, so the timetable name
                // and weekly times appear above every page of rows.
                Siberix.Report.Grid.IHeader gridheader = mainGrid.AddHeader();
                gridheader.Repeat = true;
                // Both collectors below check for a null timetable, so a missing id still produces
                // a report with a placeholder name and no interval rows.
                Timetable timetable = TimetablesRepository.Get(timetableId);

                // The header rows go into the grid header and the interval rows into the grid
                // body, one row per interval.
                CollectHeaderInformation(timetable, gridheader);
                CollectIntervals(timetable, mainGrid);


                // An extra one-cell grid with 15 points of top padding and no content, added after
                // the main grid.
                IGrid missclGrid = section.AddGrid();
                IColumn missclColumn = missclGrid.AddColumn();
                IRow missclRow = missclGrid.AddRow();
                ICell missclCell = missclRow.AddCell();
                missclCell.Paddings.Top = 15;

                // publish
                string reportPath = JReport.GetReportPath();

                // With an empty path no separator is added, and Path.Combine returns the file name
                // alone. The file is then written relative to the process's current directory.
                if (reportPath != string.Empty)
                {
                    reportPath = JDirectory.IncludeTrailingPathSeparator(reportPath);
                }
                // A new GUID goes into the name, so each report gets its own file.
                string fileName = "TimetableReport_" + Guid.NewGuid().ToString("N") + ".pdf";
                // A publish failure is logged and gives null, as the outer handler does.
                try
                {
                    report.Publish(System.IO.Path.Combine(reportPath, fileName), FileFormat.PDF);
                }
                catch (Exception e)
                {
                    // This catch returns null at once, leaving the outer catch for failures while
                    // the report is being built.
                    lm.LogMessage(Message.ERROR, "GenerateReport", e);
                    return null;
                }

                // Only the bare file name is returned, so callers must join it with the report
                // path themselves.
                result = fileName;
            }
            catch (Exception e)
            {
                // Any exception while building lands here and makes the method return null. One
                // example is a day translation shorter than three characters, which makes
                // Substring throw.
                lm.LogMessage(Message.ERROR, e.Message, e);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Fills the grid header in the 13-column layout. Column 0 holds the timetable name across
        /// two rows. With a licence, row 1 carries the night-work start and the day abbreviations,
        /// and row 2 carries the night-work end and each day's work time beneath them.
        /// </summary>
        private void CreateHeader(Siberix.Report.Grid.IHeader mainGrid, string tName, DateTime strNS, DateTime stpNS,
            DateTime woHol, DateTime woMon, DateTime woTue, DateTime woWed, DateTime woThu, DateTime woFri, DateTime woSat, DateTime woSun)
        {
            IRow myRow = null;
            ICell myCell = null;
            IText myText = null;

            // One background, border and right alignment object is shared by many cells instead of
            // being built per cell.
            Background background1 = new Background(Siberix.Graphics.Brushes.LightGray);
            Border border1 = new Border(Siberix.Graphics.Pens.Black);
            Siberix.Report.Alignment alignment1 = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
            // row 1
            myRow = mainGrid.AddRow();
            myRow.Height = new DirectHeight(10);

            myCell = myRow.AddCell();
            myCell.Background = background1;
            // RowSpan 2 keeps column 0 filled in the second row as well, so that row's first cell
            // lands in column 1.
            myCell.RowSpan = 2;
            myCell.Paddings.All = 1;
            myCell.Borders.Top = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Top);

            myText = myCell.AddText();
            myText.Style = cellTextBold;
            myText.AddContent(tName);

            myCell = myRow.AddCell();
            myCell.Background = background1;
            // Without licence 5 or 6, this blank cell spans the other 12 columns (1 + 12 = 13). No
            // further cells and no second row are built.
            if (!CodeksConfigManager.haveLicense(5, 0) && !CodeksConfigManager.haveLicense(6, 0))
            {
                myCell.ColSpan = 12;
            }
            myCell.Borders.Top = border1;
            myCell.Paddings.All = 1;
            // text
            myText = myCell.AddText();
            myText.Style = size6BoldBlk;
            myText.AddContent(" ");
            // Licensed layout for row 1: name (col 0), blank (col 1), start label (cols 2–3),
            // start time (col 4), Mon–Sun (cols 5–11) and holiday (col 12), which makes 13.
            if (CodeksConfigManager.haveLicense(5, 0) || CodeksConfigManager.haveLicense(6, 0))
            {

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.ColSpan = 2;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
                myText = myCell.AddText();
                myText.Style = size6Blk;
                // The label spans two columns, so the time that follows lands in column 4.
                myText.AddContent(TranslationManager.Translate("takit_start_night_work", null, reportLang));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                // Night-work start; only the time-of-day part of the DateTime that
                // CollectHeaderInformation built is shown.
                myText.AddContent(DateTimeUtils.FormatTime(strNS));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                // Day headings are the first three characters of the translated name. Substring
                // throws when a translation has fewer than three characters.
                myText.AddContent(TranslationManager.Translate("mm_monday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(TranslationManager.Translate("mm_tuesday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(TranslationManager.Translate("mm_wednesday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(TranslationManager.Translate("mm_thursday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(TranslationManager.Translate("mm_friday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(TranslationManager.Translate("mm_saturday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(TranslationManager.Translate("mm_sunday", null, reportLang).Substring(0, 3));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Borders.Top = border1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                // Holiday fills column 12, the last one, which completes row 1.
                myText.AddContent(TranslationManager.Translate("mm_holiday", null, reportLang).Substring(0, 3));

                // row2 
                myRow = mainGrid.AddRow();
                // The second row exists only in this licensed branch. Column 0 is already filled
                // by the name cell's RowSpan.
                myRow.Height = new DirectHeight(11);

                // Blank cell in column 1, under the blank cell of row 1.
                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                // text
                myCell.Paddings.All = 1;
                myText = myCell.AddText();
                myText.Style = size6BoldBlk;
                myText.AddContent(" ");

                // The end label spans columns 2–3, like the start label above it.
                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;

                myCell.ColSpan = 2;
                myCell.Alignment = alignment1;
                myCell.Background = background1;
                myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(TranslationManager.Translate("takit_end_night_work", null, reportLang));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Alignment = alignment1;
                myCell.Background = background1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                // Night-work end sits in column 4, directly under the start time.
                myText.AddContent(DateTimeUtils.FormatTime(stpNS));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Alignment = alignment1;
                myCell.Background = background1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                // Each day's work time sits under its heading: Monday to Sunday in columns 5–11
                // and holiday last in column 12. The parameter list puts woHol first, so this
                // display order differs from the argument order.
                myText.AddContent(DateTimeUtils.FormatTime(woMon));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woTue));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woWed));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woThu));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Alignment = alignment1;
                myCell.Background = background1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woFri));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woSat));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woSun));

                myCell = myRow.AddCell();
                myCell.Paddings.All = 1;
                myCell.Background = background1;
                myCell.Alignment = alignment1;
                myText = myCell.AddText();
                myText.Style = size6Blk;
                myText.AddContent(DateTimeUtils.FormatTime(woHol));
            }

        }

        /// <summary>
        /// Puts a two-column grid inside the given cell, with a coloured swatch on the left and the
        /// label on the right. The colour is a hex RGB string without a leading '#'.
        /// </summary>
        private void CreateCellGrid(ICell myCell, string color, string str1, string str2)
        {
            IRow myRow = null;
            IGrid myGrid = null;
            IColumn myColumn = null;
            IText myText = null;
            ICell nextMyCell = null;

            myGrid = myCell.AddGrid();
            myColumn = myGrid.AddColumn();
            myColumn.Spacings.All = 2;
            myColumn.Spacings.Right = 3;
            // The swatch column takes 15 of the 100 relative width units and the label column
            // takes 85.
            myColumn.Width = new RelativeWidth(15);
            myColumn = myGrid.AddColumn();
            myColumn.Width = new RelativeWidth(85);

            myRow = myGrid.AddRow();
            myRow.Spacings.Top = 2;
            myRow.Spacings.Bottom = 2;
            myRow.Height = new DirectHeight(10);

            // A four-digit code is padded with two leading zeros to six digits. For example,
            // "FF00" becomes "00FF00", then "#00FF00", which parses to red 0, green 255, blue 0.
            // Codes of other lengths are used as given.
            if (color.Length == 4) color = "00" + color;
            string rgbColorCode = "#" + color;
            
            // The swatch stays white when the colour text cannot be parsed, because the catch
            // below only logs.
            Siberix.Graphics.Color backgroundColor = Colors.White;

            try
            {
                System.Drawing.Color systemColor = System.Drawing.ColorTranslator.FromHtml(rgbColorCode);
                // Only red, green and blue are copied, so any alpha from the parsed colour is
                // dropped.
                backgroundColor = new Siberix.Graphics.Color(systemColor.R, systemColor.G, systemColor.B);
            }
            catch (Exception e)
            {
                lm.LogMessage(Message.ERROR, e.Message, e);
            }


            // Swatch cell: its colour comes only from its background, with a light gray border
            // around it.
            nextMyCell = myRow.AddCell();
            nextMyCell.Background = new Background(backgroundColor);
            nextMyCell.Borders.All = new Border(Siberix.Graphics.Pens.LightGray);
            nextMyCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

            myText = nextMyCell.AddText();
            myText.Style = size6Blk;
            myText.AddContent(" ");


            nextMyCell = myRow.AddCell();
            nextMyCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

            string tmp = str1;
            // The second string is appended in parentheses only when it is non-empty and differs
            // from the first. For example, "Work" and "Morning" give "Work (Morning)", while
            // "Work" and "Work" give just "Work".
            if ((str2 != str1) && (str2 != ""))
            {
                tmp = tmp + " (" + str2 + ")";
            }
            myText = nextMyCell.AddText();
            myText.Style = cellTextBold;
            myText.AddContent(tmp);
        }

        /// <summary>
        /// Adds one body row across the 13 columns: swatch and name (col 0), time range (1), button
        /// (2), first parameter label and value (3–4), second parameter label and value (5–6), and
        /// the valid days spanning cols 7–12.
        /// </summary>
        private void CreateTimetableEntry(IGrid mainGrid, string color, string genName, string desc,
            string startTime, string stopTime, int Button, string param1, string p1value, string param2, string p2value, string daysvalid)
        {
            IRow myRow = null;
            ICell myCell = null;
            IText myText = null;

            Background background1 = new Background(Siberix.Graphics.Brushes.LightGray);
            Border border1 = new Border(Siberix.Graphics.Pens.LightGray);
            Siberix.Report.Alignment alignment1 = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
            // row 1
            myRow = mainGrid.AddRow();
            myRow.Height = new DirectHeight(10);

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

            // Column 0 gets the nested swatch grid; the interval type label comes first, with the
            // interval's own name in parentheses.
            CreateCellGrid(myCell, color, genName, desc);

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

            // For example, start "08:00" and stop "16:00" give "08:00 - 16:00".
            string tmp = startTime + " - " + stopTime;
            myText = myCell.AddText();
            myText.Style = cellTextBold;
            myText.AddContent(tmp);

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);

            tmp = TranslationManager.Translate("mm_button", null, reportLang) + " " + Button.ToString();
            myText = myCell.AddText();
            myText.Style = cellTextRegular;
            // The text object is always added so the cell exists, but the button label appears
            // only when the button number is positive. Zero or a negative number leaves the cell
            // empty.
            if (Button > 0)
                myText.AddContent(tmp);

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
            myText = myCell.AddText();
            myText.Style = cellTextRegular;
            // text
            if (param1 != "")
            {
                myText.AddContent(param1);
            }

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
            // text
            myText = myCell.AddText();
            myText.Style = cellTextBold;
            // The value is shown only when the label is non-empty, not depending on the value
            // itself. This is why CollectIntervals clears the label to hide both.
            if (param1 != "")
            {
                myText.AddContent(p1value);
            }

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
            // text
            myText = myCell.AddText();
            myText.Style = cellTextRegular;
            // The same label-controls-value rule applies to the second parameter pair in columns
            // 5–6.
            if (param2 != "")
            {
                myText.AddContent(param2);
            }

            myCell = myRow.AddCell();
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Left, VerticalAlignment.Middle);
            // text
            myText = myCell.AddText();
            myText.Style = cellTextBold;
            if (param2 != "")
            {
                myText.AddContent(p2value);
            }

            myCell = myRow.AddCell();
            // ColSpan 6 covers columns 7–12, bringing the row total to 13.
            myCell.ColSpan = 6;
            myCell.Paddings.All = 1;
            myCell.Borders.Bottom = border1;
            myCell.Alignment = new Siberix.Report.Alignment(HorizontalAlignment.Right, VerticalAlignment.Middle);
            myText = myCell.AddText();
            myText.Style = cellTextRegular;
            myText.AddContent(daysvalid);

        }

        /// <summary>
        /// Converts timetable data into the values CreateHeader needs. For a null timetable the
        /// name is the translated unknown-timetable text, and every time slot keeps the current
        /// time.
        /// </summary>
        private void CollectHeaderInformation(Timetable timetable, Siberix.Report.Grid.IHeader gridHeader)
        {
            string tName = TranslationManager.Translate("rep_UnknownTimetable", null, reportLang);

            DateTime strNS = DateTime.Now;
            DateTime stpNS = DateTime.Now;
            DateTime woHol = DateTime.Now;
            DateTime woMon = DateTime.Now;
            DateTime woTue = DateTime.Now;
            DateTime woWed = DateTime.Now;
            DateTime woThu = DateTime.Now;
            DateTime woFri = DateTime.Now;
            DateTime woSat = DateTime.Now;
            DateTime woSun = DateTime.Now;


            if (timetable != null)
            {
                tName = timetable.Name;

                // Each time is today's midnight plus a number of minutes. For example, 1320
                // minutes gives 22:00 today. Values of 1440 or more fall on the following day.
                stpNS = stpNS.Date.AddMinutes(TASettings.NightWorkNewDay.TotalMinutes);
                strNS = strNS.Date.AddMinutes(TASettings.NightWork.TotalMinutes);

                // Per-day work amounts are minute counts shown as a time of day; for example,
                // WorkMonday = 450 becomes 07:30.
                woMon = woMon.Date.AddMinutes(timetable.WorkMonday);
                woTue = woTue.Date.AddMinutes(timetable.WorkTuesday);
                woWed = woWed.Date.AddMinutes(timetable.WorkWensday);
                woThu = woThu.Date.AddMinutes(timetable.WorkThursday);
                woFri = woFri.Date.AddMinutes(timetable.WorkFriday);
                woSat = woSat.Date.AddMinutes(timetable.WorkSaturday);
                woSun = woSun.Date.AddMinutes(timetable.WorkSunday);
                woHol = woHol.Date.AddMinutes(timetable.WorkHoliday);

            }

            // The arguments follow CreateHeader's signature order, with holiday before the
            // weekdays, and CreateHeader places the holiday value last on the page.
            CreateHeader(gridHeader, tName, strNS, stpNS, woHol, woMon, woTue, woWed, woThu, woFri, woSat, woSun);
        }
        /// <summary>
        /// Adds one body row per interval, in the order of timetable.Intervals. A null timetable
        /// adds nothing, leaving only the grid header.
        /// </summary>
        private void CollectIntervals(Fentevo.Domain.Timetable timetable, IGrid grid)
        {
            if (timetable != null)
            {
                foreach (Fentevo.Domain.Interval interval in timetable.Intervals)
                {

                    string name = interval.Name;
                    string color = interval.RgbColor;
                    // Interval start and stop minutes are formatted for the time-range column.
                    string startTime = DateTimeUtils.FormatTime(interval.StartMin);
                    string stopTime = DateTimeUtils.FormatTime(interval.StopMin);
                    int button = interval.Button;

                    // Empty defaults mean that types not handled in the switch leave columns 3–6
                    // blank.
                    string param1 = "";
                    string param1value = "";
                    string param2 = "";
                    string param2value = "";

                    // The interval type's translation keyword supplies the general name shown
                    // before the interval's own name.
                    Fentevo.Domain.IntervalType it = IntervalTypesCollection.Instance.GetType(interval.Type);
                    string genName = TranslationManager.Translate(it.translateKeyword, null, reportLang);
                    switch (interval.Type)
                    {
                        // PUNCH shows only a start-at value, WORK only a stop-at value, and SPAN
                        // shows both.
                        case IntervalTypes.PUNCH:
                            param1 = TranslationManager.Translate("mm_start_at", null, reportLang);
                            param1value = DateTimeUtils.FormatTime(interval.StartAt);
                            break;

                        case IntervalTypes.WORK:
                            param2 = TranslationManager.Translate("mm_stop_at", null, reportLang);
                            param2value = DateTimeUtils.FormatTime(interval.StopAt);
                            break;

                        case IntervalTypes.SPAN:
                            param1 = TranslationManager.Translate("mm_start_at", null, reportLang);
                            param1value = DateTimeUtils.FormatTime(interval.StartAt);
                            param2 = TranslationManager.Translate("mm_stop_at", null, reportLang);
                            param2value = DateTimeUtils.FormatTime(interval.StopAt);
                            // Only the value is cleared here; the general flexible check below
                            // then clears the label too.
                            if (interval.StartAtModifier == StartAtModifierType.Flexible)
                                param1value = "";
                            break;

                    }

                    // A flexible start or stop hides that parameter pair for every interval type.
                    // Clearing the label is what hides the value, because CreateTimetableEntry
                    // only shows a value next to a non-empty label.
                    if (interval.StartAtModifier == StartAtModifierType.Flexible)
                    {
                        param1 = string.Empty;
                        param1value = string.Empty;
                    }

                    if (interval.StopAtModifier == StopAtModifierType.Flexible)
                    {
                        param2 = string.Empty;
                        param2value = string.Empty;
                    }

                    // Builds a space-separated list of three-letter abbreviations, each followed
                    // by a space. For example, with translations "Monday", "Friday" and "Holiday",
                    // an interval valid on Monday, Friday and an exclusive holiday gives "Mon Fri
                    // Hol* ".
                    string days = "";
                    if (interval.Monday) days = days + TranslationManager.Translate("mm_monday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.Tuesday) days = days + TranslationManager.Translate("mm_tuesday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.Wednesday) days = days + TranslationManager.Translate("mm_wednesday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.Thursday) days = days + TranslationManager.Translate("mm_thursday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.Friday) days = days + TranslationManager.Translate("mm_friday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.Saturday) days = days + TranslationManager.Translate("mm_saturday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.Sunday) days = days + TranslationManager.Translate("mm_sunday", null, reportLang).Substring(0, 3) + " ";
                    // Holiday and rest day get an asterisk when the interval is exclusive to them.
                    if (interval.Holiday) days = days + TranslationManager.Translate("mm_holiday", null, reportLang).Substring(0, 3) + (interval.HolidayExclusive ? "*" : "") + " ";
                    if (interval.Restday) days = days + TranslationManager.Translate("mm_restday", null, reportLang).Substring(0, 3) + (interval.RestdayExclusive ? "*" : "") + " ";
                    if (interval.Plusday) days = days + TranslationManager.Translate("mm_plusday", null, reportLang).Substring(0, 3) + " ";
                    if (interval.SplitTime) days = days + TranslationManager.Translate("mm_split_time", null, reportLang).Substring(0, 3) + " ";

                    // The type name is passed first and the interval name second, so
                    // CreateCellGrid shows the interval name in parentheses when it differs from
                    // the type name.
                    CreateTimetableEntry(grid, color,
                        genName,
                        name,
                        startTime,
                        stopTime,
                        button,
                        param1,
                        param1value,
                        param2,
                        param2value,
                        days);
                }
            }
        }

    }
}
