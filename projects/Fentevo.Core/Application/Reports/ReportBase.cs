/*
 * Shared helpers for report classes, for two outputs: GemBox spreadsheets and Siberix PDF reports.
 * For spreadsheets, the two-argument constructor creates a workbook with one worksheet. A derived
 * report then fills it with WriteData and MergeCells, which share a per-instance lock. It styles
 * rows, adds print headers and footers, and writes the file with Save or SaveFullPath. For PDFs,
 * static helpers add grids, header cells, data cells, footers and a section header to a Siberix
 * section, and PublishReport writes the PDF and returns its file name. The language chosen by
 * GetLanguage feeds the translated header texts, and Log prefixes every message with the report
 * name.
 */
using System;
using System.Linq;
using System.Text;
using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Siberix.Report;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Shapes;
using Siberix.Report.Text;
using System.Windows.Threading;
using Siberix.Graphics;
using Fentevo.FentevoLib.Translations;
using FileFormat = Fentevo.FentevoLib.Definitions.FileFormat;
using Style = Siberix.Report.Text.Style;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Fentevo custom Report writer class
    /// uses ReportWriter library as a base
    /// </summary>
    public partial class ReportBase
    {
        
        /// <summary>
        /// Only the two-argument constructor sets this and workSheet; with the other constructors
        /// both stay null unless a derived class assigns them, and every Excel helper below
        /// dereferences them.
        /// </summary>
        protected ExcelFile spreadsheetDoc;
        protected ExcelWorksheet workSheet;

        /// <summary>
        /// Used as an Excel header format code ("&amp;28"), which sets the title text to 28 points.
        /// </summary>
        protected const int TITLE_FONT_SIZE = 28;

        /// <summary>
        /// GemBox font sizes are in twentieths of a point, so 180 gives 9 pt header text and 140
        /// gives 7 pt data text.
        /// </summary>
        protected const int TABLE_HEADER_FONT_SIZE = 180;
        protected const int TABLE_DATA_FONT_SIZE = 140;

        /// <summary>
        /// Packed RGB value, passed to SpreadsheetColor.FromArgb for the dotted column separators
        /// in table headers.
        /// </summary>
        protected const int TABLE_HEDAER_COLOR = 0x7D2121;
        protected const int COLOR_RED = 0xFF0000;
        protected const int COLOR_ORANGE = 0xFCAA04;
        protected const int COLOR_GREEN = 0x33CC33;

        // LANGUAGE OBJECT FOR REPORT 
        public string reportLang = "en";
        // Spreadsheet update locker
        private object spreadsheetUpdateLocker = new Object();
        
        /// <summary>
        /// Aliases share the underlying value of their base member, so an alias and its base are
        /// interchangeable when compared or stored. ToString on such a value may return either
        /// name, and a switch cannot list both as separate cases.
        /// </summary>
        public enum LunchPricingType
        {
            SelectedMenu,
            FirstMenu,
            LastMenu,
            CheapMenu,
            ExpensiveMenu,
            Special,
            // the names the lunch settings and the lunch price rules give these values
            DesignatedMenu = SelectedMenu,
            CheapestMenu = CheapMenu,
            MostExpensiveMenu = ExpensiveMenu,
            SpecialMenuPrice = Special,
            MIN_PREPARED_PRICE = SelectedMenu,
            LOWEST_CHEAPEST_PRICE = FirstMenu,
            LAST_CHEAPEST_PRICE = LastMenu,
            LOWEST_EXPENSIVE_PRICE = CheapMenu,
            LAST_EXPENSIVE_PRICE = ExpensiveMenu,
            SPECIAL_DEFAULT_PRICES = Special,
        }

        /// <summary>
        /// Language only; no workbook is created, so only the PDF helpers are usable without
        /// further setup.
        /// </summary>
        public ReportBase()
        {
            GetLanguage("en");
        }

        public ReportBase(string lang)
        {
            GetLanguage(lang);
        }

        /// <summary>
        /// The workbook title set here is read back by CreateHeader for the printed header. The
        /// single worksheet is named after the report.
        /// </summary>
        public ReportBase(string lang, string reportName)
        {
            GetLanguage(lang);
            this.spreadsheetDoc = new ExcelFile();
            
            this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Application] = "Fentevo";
            this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = "Fentevo d.o.o.";
            this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportName;
            this.workSheet = this.spreadsheetDoc.Worksheets.Add(reportName);            
        }

        // Log codes some reports pass under these names.
        protected const Message translationID_RPT_GenerationStarted = Message.ReportGenerationStarted;
        protected const Message translationID_RPT_Error = Message.ReportGenerationError;

        /// <summary>
        /// Writes messages to message log adding the report name to message
        /// </summary>
        /// <param name="t"></param>
        /// <param name="reportName"></param>
        /// <param name="msg"></param>
        /// <param name="ex"></param>
        protected void Log(Message t, string reportName, string msg, Exception ex = null)
        {
            // The static logger may be null if the factory returned none at type initialization,
            // so it is fetched again on first use.
            if (log == null) log = MessageLogFactory.GetMessageLogger();

            // Example: reportName "Absences" and msg "done" give "Report Absences: done".
            string newMessage = "Report " + reportName + ": " + msg;
            // Without an exception, the overload taking a string detail is called with an empty
            // string.
            if (ex == null) log.LogMessage(t, newMessage, "");
            else log.LogMessage(t, newMessage, ex);
        }

        #region "Excel output"

            /// <summary>
            /// Static, so one CellStyle instance is shared by every report in the process.
            /// </summary>
            protected static CellStyle tableDataStyle = new CellStyle();

            /// <summary>
            /// Generic write data to excel worksheet.
            /// Example: WriteData(table.Date, tableIndex, dataIndex++, 1, "tableDataStyle");
            /// </summary>
            /// <param name="data">Data to write (preferably use string)</param>
            /// <param name="nRowIndex"></param>
            /// <param name="nCellIndex"></param>
            /// <param name="nMergeAcross">Number of cells in the row to merge, starting at the written cell</param>
            /// <param name="cStyle"></param>
            protected void WriteData(object data, int nRowIndex, int nCellIndex = 0, int nMergeAcross = 1, string cStyle = null)
            {
                // START LOCK 
                lock (spreadsheetUpdateLocker)
                {
                    // The lock is per instance, so several threads can fill one report's sheet
                    // without interleaving a value, style and merge. Separate reports do not block
                    // each other.
                    this.workSheet.Cells[nRowIndex, nCellIndex].Value = data;
                    // cStyle is a name looked up in the workbook's Styles collection, not a
                    // CellStyle object; null or blank keeps the cell's current style.
                    if (!string.IsNullOrWhiteSpace(cStyle))
                        this.workSheet.Cells[nRowIndex, nCellIndex].Style = spreadsheetDoc.Styles[cStyle];

                    // Example: nCellIndex 2 with nMergeAcross 3 merges columns 2 to 4 of the row;
                    // values of 1 or less merge nothing.
                    if (nMergeAcross > 1)
                    {
                        CellRange newRange = this.workSheet.Cells.GetSubrangeAbsolute(nRowIndex, nCellIndex, nRowIndex, nCellIndex + nMergeAcross - 1);
                        newRange.Merged = true;
                    }
                }
            }

            /// <summary>
            /// Adds Page break after selected row.
            /// Example: AddPageBreak(35), break after row 35;
            /// </summary>
            /// <param name="row"></param>
            protected void AddPageBreak(int row)
            {
                lock (spreadsheetUpdateLocker)
                {
                    // The break is placed after the given row index, e.g. 35 starts a new printed
                    // page at row 36.
                    this.workSheet.HorizontalPageBreaks.Add(row);
                }
            }

            /// <summary>
            /// Removes pagebreak from the selected index;
            /// </summary>
            /// <param name="index"></param>
            protected void RemovePageBreak(int index)
            {
                lock (spreadsheetUpdateLocker)
                {
                    // index is the position in the sheet's page break list, not a row number.
                    this.workSheet.HorizontalPageBreaks.RemoveAt(index);
                }
            }

            /// <summary>
            /// Public available save method to store the readbookGenerated report.
            /// </summary>
            /// <param name="fileName"></param>
            /// <param name="OutputFormat"></param>
            public void Save(string fileName, FileFormat OutputFormat)
            {
                // The file name is resolved into the generated reports directory, and the actual
                // write is left to SaveFullPath.
                string fullPath = JDirectory.GetFullPath(creatorInfo, CodeksConfigManager.GeneratedReportsDirectory, fileName);
                SaveFullPath(fullPath, OutputFormat);
            }

            public void SaveFullPath(string path, FileFormat OutputFormat)
            {
                try
                {
                    // Only CSV gets explicit options: semicolon-separated, in the character set
                    // configured for time and attendance exports.
                    if (OutputFormat.Equals(FileFormat.CSV))
                    {
                        Encoding charSet = SettingsRepository.TAExportsCharSet;
                        CsvSaveOptions saveOptions = new CsvSaveOptions(';') { Encoding = charSet };

                        // Shut down the WPF dispatcher to avoid exceptions thrown by shutdown issues.
                        Dispatcher.CurrentDispatcher.InvokeShutdown();

                        this.spreadsheetDoc.Save(path, saveOptions);
                    }
                    else
                    {
                        // Shut down the WPF dispatcher to avoid exceptions thrown by shutdown issues.
                        Dispatcher.CurrentDispatcher.InvokeShutdown();

                        // For every format other than CSV, GemBox picks the output format from the
                        // file extension of path, so OutputFormat has no further effect here.
                        this.spreadsheetDoc.Save(path);
                    }
                }
                catch (Exception)
                {
                    // Exceptions reach the caller unchanged, with their original stack trace.
                    throw;
                }
            }

            /// <summary>
            /// Sets the the default table header data style.
            /// </summary>
            /// <param name="row"></param>
            /// <param name="columns"></param>
            protected void SetTableHeaderStyle(GemBox.Spreadsheet.ExcelRow row, int columns)
            {
                // columns must be at least 1, because the last styled cell is columns - 1. Each
                // header cell gets 9 pt white centred text on a dark red fill.
                for (int i = 0; i < columns; i++)
                {
                    row.Cells[i].Style.Font.Size = TABLE_HEADER_FONT_SIZE;
                    row.Cells[i].Style.Font.Color = SpreadsheetColor.FromArgb(255, 255, 255);
                    row.Cells[i].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                    row.Cells[i].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                    row.Cells[i].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(178, 52, 52));
                    // Dotted side borders separate the columns, while the thin black top and
                    // bottom borders frame the whole header row.
                    row.Cells[i].Style.Borders.SetBorders(MultipleBorders.Right | MultipleBorders.Left, SpreadsheetColor.FromArgb(TABLE_HEDAER_COLOR), LineStyle.Dotted);
                    row.Cells[i].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Bottom, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.Thin);
                }
                // Removes the outer side borders of the first and last cells, so only the inner
                // separators stay dotted.
                row.Cells[0].Style.Borders.SetBorders(MultipleBorders.Left, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.None);
                row.Cells[columns - 1].Style.Borders.SetBorders(MultipleBorders.Right, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.None);
            }

            /// <summary>
            /// Sets the default table data style for the specific row.
            /// </summary>
            /// <param name="row"></param>
            protected void SetTableDataStyle(GemBox.Spreadsheet.ExcelRow row, int colorIndex)
            {
                // Zebra striping: even indexes get a light grey fill, odd ones white. Example:
                // indexes 0, 2 and 4 are grey.
                if (colorIndex % 2 == 0)
                    row.Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
                else
                    row.Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 255, 255));
                row.Style.Font.Size = TABLE_DATA_FONT_SIZE;
                row.Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                
            }

            /// <summary>
            /// Sets the default table data style for the specific row.
            /// </summary>
            /// <param name="row"></param>
            protected void SetTableDataStyle(GemBox.Spreadsheet.ExcelRow row)
            {
                // Striping follows the row's position in the sheet, so with a header in row 0 the
                // first data row (index 1) is white.
                SetTableDataStyle(row, row.Index);
            }

            protected void CreateHeader(ExcelWorksheet workSheet)
            {
                var headersFooters = workSheet.HeadersFooters;
                try
                {
                    // The image path is relative to the process working directory. If loading
                    // fails, the failure is logged and the header is still built without the logo.
                    headersFooters.FirstPage.Header.LeftSection.AppendPicture("Assets/codeks.png");
                }
                catch (Exception)
                {
                    Log(Message.UH_OH, workSheet.Name, "Codex icon missing!");
                }

                // Produces "&28" followed by the workbook title, which was set from reportName in
                // the spreadsheet constructor.
                headersFooters.FirstPage.Header.RightSection.Content = "&" + TITLE_FONT_SIZE + workSheet.Parent.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title];
                // Later pages reuse the first-page header, so every printed page shows the same
                // logo and title.
                headersFooters.DefaultPage.Header = headersFooters.FirstPage.Header;

                // GemBox print margins are in inches; the larger top margin leaves room for the
                // logo header.
                workSheet.PrintOptions.TopMargin = 1.1;
                workSheet.PrintOptions.BottomMargin = 0.5;
                workSheet.PrintOptions.LeftMargin = 0.3;
                workSheet.PrintOptions.RightMargin = 0.3;
                workSheet.PrintOptions.HeaderMargin = 0.25;
                workSheet.PrintOptions.FooterMargin = 0.15;

                // http://gemboxsoftware.com/spreadsheet/examples/65
                GemBox.Spreadsheet.ExcelRow printTitlesRows = workSheet.Rows[0];
                // Repeats sheet row 0 at the top of every printed page, so table column titles are
                // expected in the first row.
                workSheet.NamedRanges.SetPrintTitles(printTitlesRows, 1);
            }

            protected void CreateHeader(ExcelWorksheet workSheet, DateTime FromDate, DateTime ToDate)
            {
                // The base header must be built first, because the lines below append to its
                // right-hand section.
                CreateHeader(workSheet);

                HeaderFooterSection right = workSheet.HeadersFooters.FirstPage.Header.RightSection;
                // Starts a new header line at 18 pt. The trailing space keeps a date beginning
                // with digits from being read as part of the size code.
                right.Content += Environment.NewLine + "&" + 18 + " ";

                // Equals compares the full DateTime including time, so the same day with different
                // times is shown as a period.
                if (FromDate.Equals(ToDate))
                {
                    workSheet.HeadersFooters.FirstPage.Header.RightSection.Content += FromDate.ToShortDateString();
                }
                else
                {
                    // Example: 1 to 31 March gives "Period: 01.03.2024 - 31.03.2024", with the
                    // label translated and dates in the current culture's short format.
                    right.Content += TranslationManager.Translate("ta_period", "Period", this.reportLang) + ": " + FromDate.ToShortDateString() + " - " + ToDate.ToShortDateString();
                }
            }

            protected void CreateHeader(ExcelWorksheet workSheet, string periodString)
            {
                CreateHeader(workSheet);

                HeaderFooterSection right = workSheet.HeadersFooters.FirstPage.Header.RightSection;
                right.Content += Environment.NewLine + "&" + 18 + " ";
                // The period text is used as given, without any date formatting.
                right.Content += TranslationManager.Translate("ta_period", "Period", this.reportLang) + ": " + periodString;
            }

            protected void CreateFooter(ExcelWorksheet workSheet)
            {
                var headersFooters = workSheet.HeadersFooters;
                // The timestamp is fixed when the footer is built, while the page fields on the
                // right are filled in by Excel when printing.
                headersFooters.FirstPage.Footer.LeftSection.Append(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                headersFooters.FirstPage.Footer.RightSection.Append("Page ").Append(HeaderFooterFieldType.PageNumber).Append(" of ").Append(HeaderFooterFieldType.NumberOfPages);
                headersFooters.DefaultPage.Footer = headersFooters.FirstPage.Footer;
            }

            protected void MergeCells(int nRowIndex, int nCellIndex, int nMergeVertical, int nMergeHorizontal)
            {
                lock (spreadsheetUpdateLocker)
                {
                    // allow mergeVertical and mergeHorizontal default = "1".
                    // "0" means nothing to merge.
                    if (nMergeVertical > 0)
                    {
                        // Converts counts into end offsets. Example: row 3, cell 1, vertical 2,
                        // horizontal 3 merges rows 3 to 4 and columns 1 to 3. A count of 0 or 1
                        // keeps that dimension at a single cell.
                        nMergeVertical = nMergeVertical - 1;
                    }
                    if (nMergeHorizontal > 0)
                    {
                        nMergeHorizontal = nMergeHorizontal - 1;
                    }

                    CellRange newRange = this.workSheet.Cells.GetSubrangeAbsolute(nRowIndex, nCellIndex, nRowIndex + nMergeVertical, nCellIndex + nMergeHorizontal);
                    newRange.Merged = true;
                }
            }
        #endregion

        /// <summary>
        /// Formats minutes as days[:hours[:minutes]], where one day equals averageWorkObligation
        /// minutes. averageWorkObligation of 0 throws DivideByZeroException.
        /// </summary>
        protected static string formatLeave(int leaveMinutes, int averageWorkObligation)
        {

            int leaveWorkDays = leaveMinutes / averageWorkObligation;
            int leaveWorkHours = (leaveMinutes % averageWorkObligation) / 60;
            int leaveWorkMinutes = (leaveMinutes % averageWorkObligation) % 60;
            string leave = leaveWorkDays.ToString();
            // Examples with a 480-minute day: 1000 gives 2 days and 40 minutes, "2:0:40". 600
            // gives "1:2". 960 gives "2", because nothing remains.
            if (leaveWorkHours > 0 || leaveWorkMinutes > 0)
            {
                leave += ":" + leaveWorkHours;
                if (leaveWorkMinutes > 0)
                {
                    leave += ":" + leaveWorkMinutes;
                }
            }
            return leave;
        }

        /// <summary>
        /// Static, so all reports share one logger; Log fetches it again if it is null.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        #region "Siberix Report"

        /// <summary>
        /// These Siberix styles and brushes are static and shared by every report, so changing one
        /// at runtime affects all reports.
        /// </summary>
        protected static Style Arial10Black = new Style(new Siberix.Graphics.Fonts.Arial(10f), Brushes.Black);
        protected static Style ArialBold10White = new Style(new Siberix.Graphics.Fonts.ArialBold(10f), Brushes.White);
        protected static Style Arial10DarkBlue = new Style(new Siberix.Graphics.Fonts.Arial(10f), Brushes.DarkBlue);       
        protected static Style Arial8Black = new Style(new Siberix.Graphics.Fonts.Arial(8f), Brushes.Black);
        protected static Style ArialBold8White = new Style(new Siberix.Graphics.Fonts.ArialBold(8f), Brushes.White);
        protected static Style smallregularStyle = new Style(new Siberix.Graphics.Fonts.Arial(8f), Brushes.Gray);
        protected static Style sectionHeaderStyle = new Style(new Siberix.Graphics.Fonts.Arial(25f), Brushes.Black);
        protected static Style sectionHeaderInfoStyle = new Style(new Siberix.Graphics.Fonts.Arial(18f), Brushes.Gray);
        /// <summary>
        /// RGB dark red fill for PDF table header cells.
        /// </summary>
        protected static readonly Siberix.Graphics.SolidColorBrush HeaderSolidBrush = new Siberix.Graphics.SolidColorBrush(new Siberix.Graphics.Color(153, 51, 51));
        /// <summary>
        /// Light grey fill for alternating PDF data rows, applied by AddCellToRow.
        /// </summary>
        protected static SolidColorBrush LineBackgroundBrush = new SolidColorBrush(new Color(225, 225, 225));

        protected static void AddCellToHeader(IRow row, string content)
        {
            // Each call appends one header cell: black borders, 3-point padding, a dark red fill
            // and white bold 8 pt left-aligned text.
            ICell cell = row.AddCell();
            cell.Borders = new Borders(Pens.Black);
            cell.Paddings.All = 3f;
            cell.Background.Brush = HeaderSolidBrush;
            cell.Alignment.Horizontal = HorizontalAlignment.Left;
            cell.Alignment.Vertical = VerticalAlignment.Center;
            IText text = cell.AddText();
            text.Style = ArialBold8White;
            text.AddContent(content);
        }

        protected static void AddCellToRow(IRow row, int LineNbr, string cellValue, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Default, 
            VerticalAlignment verticalAlignment = VerticalAlignment.Default, Style style = null)
        {
            ICell cell1 = row.AddCell();
            cell1.Paddings.All = 2f;
            // With default horizontal alignment, the left padding is raised to 5 so the text does
            // not touch the cell edge.
            if (horizontalAlignment == HorizontalAlignment.Default)
                cell1.Paddings.Left = 5f;
            cell1.Alignment.Horizontal = horizontalAlignment;
            cell1.Alignment.Vertical = verticalAlignment;
            // Even line numbers get the grey background, so callers pass a running row counter to
            // stripe the table.
            if (LineNbr % 2 == 0)
                cell1.Background.Brush = LineBackgroundBrush;
            // A null value still adds the empty, styled cell, so later cells keep their column
            // positions.
            if (cellValue == null) return;
            IText text1 = cell1.AddText();
            if (style == null)
                text1.Style = Arial8Black;
            else
                text1.Style = style;
            text1.AddContent(cellValue);
        }

        /// <summary>
        /// columnRelativeWidth needs at least nbrOfColumns entries, otherwise the loop throws.
        /// Widths are proportional, e.g. {1, 2, 1} makes the middle column twice as wide as the
        /// others.
        /// </summary>
        protected static IGrid CreateGrid(IGroup group, int nbrOfColumns, int[] columnRelativeWidth)
        {
            IGrid grid = group.AddGrid();
            grid.Borders = new Borders(Pens.Black, 5f);
            // The bottom corners are kept square; only the top corners keep any rounding from the
            // default borders.
            grid.Borders.Corners.BottomLeft.Radius = 0.0f;
            grid.Borders.Corners.BottomRight.Radius = 0.0f;
            for (int i = 0; i < nbrOfColumns; i++)
            {
                IColumn column = grid.AddColumn();
                column.Width = (Width)new RelativeWidth(columnRelativeWidth[i]);
            }
            return grid;
        }

        protected static Siberix.Report.Grid.IHeader CreateHeader(IGrid grid)
        {
            Siberix.Report.Grid.IHeader header = grid.AddHeader();
            // Repeat makes the header rows reappear on each page the grid continues onto.
            header.Repeat = true;
            return header;
        }

        protected static void CreateFooter(ISection section, bool isTa=false, Siberix.Report.Orientation orientation = Orientation.Default)
        {
            IFooter footer = section.AddFooter();
            footer.Repeat = true;
            ILine line = footer.Shapes.AddLine();
            line.Pen = new Pen(Siberix.Graphics.Colors.LightGray, 1);
            
            line.X1 = 15;
            line.Y1 = 0;            
            line.Y2 = 0;
            // The separator line's end point depends on orientation, so the line spans the page's
            // usable width in portrait and in landscape.
            if (orientation == Orientation.Default)
                line.X2 = 581;
            else
                line.X2 = 827;

            IText footerText = footer.AddText(15, 0);

            footerText.Spacings.All = 10;
            footerText.Style = smallregularStyle;

            string content = "Fentevo Codeks ";
            // Time and attendance reports add "TA " to the product name before the generation
            // timestamp.
            if (isTa)
                content += "TA ";

            footerText.AddContent(content + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            // The page number is placed at the far right and filled in by Siberix through the
            // two-placeholder template.
            IPageNumber number = footer.AddPageNumber(827, 0);
            number.Style = smallregularStyle;
            number.Template = "{0}|{1}";
            number.Alignment = NumberAlignment.Far;
        }

        /// <summary>
        /// Siberix Report PDF Publisher
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        protected string PublishReport(Report report, string reportName)
        {
            // The file name holds the year, month and a unique identifier, e.g.
            // "Absences_<year>_3_<id>.pdf". It is relative to the generated reports directory.
            string path = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + Guid.NewGuid().ToString("N") + ".pdf";
            // The Guid is formatted with "N" (32 hex digits, no hyphens), so reports published in
            // the same month never share a file name.
            try
            {
                // A publishing failure is logged and gives null.
                report.Publish(JDirectory.SafePathCombine(CodeksConfigManager.GeneratedReportsDirectory, path));
            }
            catch (Exception ex)
            {
                // The exception is logged under the report name, so the caller only has to check
                // for a null result.
                Log(Message.EXCLAMATION, reportName, ex.Message, ex);
                return null;
            }



            // Returns only the file name, not the combined path that was written.
            return path;
        }

        /// <summary>A cell spanning <paramref name="colSpan"/> columns (the form the PDF headers call).</summary>
        protected static void CreateCell(IRow row, string data, HorizontalAlignment alignment, Siberix.Report.Text.Style style, Siberix.Graphics.Brush background, int colSpan)
            => CreateCell(row, data, alignment, style, background, 0, colSpan);

        protected static void CreateCell(IRow row, string data, HorizontalAlignment alignment, Siberix.Report.Text.Style style, Siberix.Graphics.Brush background, int offset, int colSpan, 
            Borders borders = null, Paddings paddings = null, TextAlignment textAlignment = TextAlignment.Left)
        {
            ICell cell = row.AddCell();
            cell.ColSpan = colSpan;
            cell.Alignment.Horizontal = alignment;
            // The background brush is applied as given, so callers choose a striped or plain fill.
            cell.Background.Brush = background;

            // With null borders the cell keeps the grid's default borders.
            if (borders != null && borders != new Borders())
                cell.Borders = borders;

            // Padding defaults to 2 on every side unless a Paddings object is supplied.
            if (paddings == null)
                cell.Paddings.All = 2;
            else
                cell.Paddings = paddings;

            // Replacing the whole Alignment always centres the cell vertically, whatever vertical
            // alignment it had before.
            cell.Alignment = new Alignment(alignment, VerticalAlignment.Center) { };

            IText text = cell.AddText();
            // The text alignment is separate from the cell alignment, so text can be left-aligned
            // inside a centred cell.
            text.Alignment = textAlignment;
            text.Style = style;
            text.AddContent(data);
        }

        #endregion

        /// <summary>
        /// Sets iReports language for report
        /// </summary>
        /// <param name="lang">Definded languages by <see cref="CodeksConfigManager#codeksDefaultLanguage"/>.</param>
        protected void GetLanguage(
            string lang = "en"
            )
        {
            /* CHECK IF LANGUAGE EXISTS OR OVERRIDE BY DEFAULT CODEKS CONFIG SETTING */
            reportLang = CodeksConfigManager.codeksDefaultLanguage;
            // A null or empty lang falls back to the configured default language; any other value,
            // even whitespace, is used as given.
            if (lang != null && lang != string.Empty) 
                reportLang = lang;

        }

        protected void CreateSectionHeader(ISection section, DateTime from, DateTime to, string titleToTranslate)
        {
            Siberix.Report.Section.IHeader sectionHeader = section.AddHeader();
            // Not repeated, so the logo and title appear only at the start of the section, not on
            // every page.
            sectionHeader.Repeat = false;
            Siberix.Graphics.Image codeksImage = new Siberix.Graphics.Image("Assets/codeks.png");
            IImage image = sectionHeader.AddImage(codeksImage, 0, 0);
            Siberix.Graphics.Brush background = Siberix.Graphics.Brushes.White;
            // The title grid is placed beside the logo at a fixed position and takes half the
            // available width, with one column.
            IGrid grid2 = sectionHeader.AddGrid(281, 20);
            grid2.Width = (Width)new RelativeWidth(50);
            grid2.AddColumn();

            IRow headerRow = grid2.AddRow();
            // titleToTranslate is a translation key, and "Report" is the text used when no
            // translation is found.
            CreateCell(row: headerRow, data: Fentevo.FentevoLib.Translations.TranslationManager.Translate(titleToTranslate, "Report", this.reportLang), 
                alignment: Siberix.Report.HorizontalAlignment.Center, style: sectionHeaderStyle, background: background, offset: 3, colSpan: 1);

            headerRow = grid2.AddRow();
            // Compares dates only, so a range within one day, e.g. 08:00 to 16:00, prints a single
            // date.
            if (from.Date == to.Date)
            {
                CreateCell(headerRow, Fentevo.FentevoLib.Translations.TranslationManager.Translate("mm_date", "Date", this.reportLang) + " " + from.ToShortDateString(), 
                    Siberix.Report.HorizontalAlignment.Center, sectionHeaderInfoStyle, background, 3, 1, null, null, Siberix.Report.TextAlignment.Left);
            }
            else
            {
                CreateCell(headerRow, Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_period", "Period", reportLang) + ": " + from.ToShortDateString() +
                    " - " + to.ToShortDateString(), Siberix.Report.HorizontalAlignment.Center, sectionHeaderInfoStyle, background, 3, 1, null, null, Siberix.Report.TextAlignment.Left);
            }
        }

        
    }
}
