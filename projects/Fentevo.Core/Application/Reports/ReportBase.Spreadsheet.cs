using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Shared base for generated reports. The constructor creates the workbook and the row styles,
    /// and the named-report constructor adds the sheet that the rest of the members write to.
    /// </summary>
    public partial class ReportBase
    {
        /// <summary>
        /// Set once for all reports through InitialSettings, so reports created before that call
        /// use the initial values.
        /// </summary>
        private static String generatedReportsDirectory = "";   // export directory

        // dohvacam default encoding. GemBox upisuje csv u UTF8 i pita me zanaje li ga ucitati
        private static Encoding exportEncoding = JUtils.GetEncoding("windows-1250");

        private static String codeksImagePath = "";

        public const String reportAuthor = "Fentevo Codeks";

        protected Style tableHeaderStyle;
        protected Style tableDataStyleEven;
        protected Style tableDataStyleOdd;

        ReportCreatorInfo creatorInfo;
        private StreamReader streamToPrint;

        private int PageNumber;

        /// <summary>
        /// A random number from 10000 to 99998, since the upper bound of Random.Next is exclusive.
        /// It only tags log lines and is not guaranteed to be unique.
        /// </summary>
        private String reportId;


        /// <summary>
        /// Osnovni parametri suvovezni za sve izvjestaje u base report-u
        /// </summary>
        /// <param name="generatedDir"></param>
        /// <param name="encoding"></param>
        public static void InitialSettings(String generatedDir, Encoding encoding, String imagePath)
        {
            generatedReportsDirectory = generatedDir;
            exportEncoding = encoding;
            codeksImagePath = imagePath;
        }

        public ReportBase(ReportCreatorInfo creatorInfo)
        {
            this.creatorInfo = creatorInfo;
            this.reportLang = creatorInfo.Language;
            var rnd = new Random();
            // The id appears in every Log message, so the lines of one report can be grouped in
            // the log.
            this.reportId = rnd.Next(10000, 99999).ToString();
            log.LogMessage(
                Message.INFO,
                "Create report Id: " + this.reportId + " for " + this.creatorInfo.LastAndFirstName,
                "",
                null);

            // prazni report
            this.spreadsheetDoc = new ExcelFile();
            this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Author] = ReportBase.reportAuthor;
            
            // The "Even" and "Odd" names are the keys that WriteData looks up in
            // spreadsheetDoc.Styles when given a style string.
            this.tableDataStyleEven = this.spreadsheetDoc.Styles.Add("Even");
            this.tableDataStyleEven.FillPattern.SetSolid(SpreadsheetColor.FromArgb(230, 230, 230));
            this.tableDataStyleEven.Font.Size = TABLE_DATA_FONT_SIZE;
            this.tableDataStyleEven.VerticalAlignment = VerticalAlignmentStyle.Center;

            this.tableDataStyleOdd = this.spreadsheetDoc.Styles.Add("Odd");
            this.tableDataStyleOdd.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 255, 255));
            this.tableDataStyleOdd.Font.Size = TABLE_DATA_FONT_SIZE;
            this.tableDataStyleOdd.VerticalAlignment = VerticalAlignmentStyle.Center;
        }

        /// <summary>
        /// Only this overload creates workSheet and tableHeaderStyle; most other members assume
        /// both exist.
        /// </summary>
        public ReportBase(ReportCreatorInfo creatorInfo, String reportName) : this(creatorInfo)
        {
            this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportName;
            workSheet = spreadsheetDoc.Worksheets.Add(reportName);

            this.tableHeaderStyle = spreadsheetDoc.Styles.Add("Header");
            this.tableHeaderStyle.Font.Size = TABLE_HEADER_FONT_SIZE;
            this.tableHeaderStyle.Font.Color = SpreadsheetColor.FromArgb(255, 255, 255);
            this.tableHeaderStyle.VerticalAlignment = VerticalAlignmentStyle.Center;
            this.tableHeaderStyle.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            this.tableHeaderStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(178, 52, 52));
            this.tableHeaderStyle.Borders.SetBorders(MultipleBorders.Vertical, SpreadsheetColor.FromArgb(TABLE_HEDAER_COLOR), LineStyle.Dotted);
            this.tableHeaderStyle.Borders.SetBorders(MultipleBorders.Horizontal, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.Thin);
        }

        #region Write Data
        protected void WriteData(Object data, Int32 nRowIndex, Int32 nCellIndex, Int32 nMergeAcross, String cStyle, ExcelWorksheet wsheet)
        {
            lock (spreadsheetUpdateLocker)
            {
                wsheet.Cells[nRowIndex, nCellIndex].Value = data;

                // Apply some cell formatting.
                if (!String.IsNullOrWhiteSpace(cStyle)) 
                    wsheet.Cells[nRowIndex, nCellIndex].Style = spreadsheetDoc.Styles[cStyle];

                // A value of 0 or 1 means no merge, and 3 merges this cell with the two cells to
                // its right.
                if (nMergeAcross > 1)
                {
                    // The end column is inclusive, which is why one is subtracted.
                    var r1 = wsheet.Cells.GetSubrangeAbsolute(nRowIndex, nCellIndex, nRowIndex, nCellIndex + nMergeAcross - 1);
                    r1.Merged = true;
                }
            }
        }
        #endregion


        #region Formate

        /// <summary>
        /// Shading alternates on the parity of colorIndex: even values get grey (230,230,230) and
        /// odd values get white. lastColumnIndex is inclusive.
        /// </summary>
        protected void SetRowDataStyle(ExcelRow row, int lastColumnIndex, int colorIndex)
        {
            if (colorIndex % 2 == 0)
            {
                workSheet.Cells.GetSubrangeAbsolute(row.Index, 0, row.Index, lastColumnIndex).Style = this.tableDataStyleEven;
            }
            else
            {
                workSheet.Cells.GetSubrangeAbsolute(row.Index, 0, row.Index, lastColumnIndex).Style = this.tableDataStyleOdd;
            }

        }

        /// <summary>
        /// Uses the row index for parity, so shading follows sheet position and not the data count.
        /// </summary>
        protected void SetRowDataStyle(ExcelRow row, int lastColumnIndex)
        {
            SetRowDataStyle(row, lastColumnIndex, row.Index);
        }


        #endregion

        #region Page setup
        protected void CreateHeader()
        {
            SheetHeaderFooter hf = workSheet.HeadersFooters;
            try
            {
                hf.FirstPage.Header.LeftSection.AppendPicture(ReportBase.codeksImagePath);
            }
            catch (Exception)
            {
                Log(Message.Error, this.workSheet.Name, "Codeks icon missing!");
            }
            // In header text, "&28" sets the font size to 28 for the text that follows, and the
            // title is read from the document properties set by the constructor.
            hf.FirstPage.Header.RightSection.Content = "&" + TITLE_FONT_SIZE.ToString() + " " + workSheet.Parent.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title];

            // Assigned after the first page header is filled, so later pages get the logo and the
            // title as well.
            hf.DefaultPage.Header = hf.FirstPage.Header;

            // Margins are in the sheet's print units. The top margin leaves room for the logo
            // picture in the header.
            workSheet.PrintOptions.TopMargin = 1.1; //tested with codeks login logo
            workSheet.PrintOptions.BottomMargin = 0.50;
            workSheet.PrintOptions.LeftMargin = 0.3;
            workSheet.PrintOptions.RightMargin = 0.3;
            workSheet.PrintOptions.HeaderMargin = 0.25;
            workSheet.PrintOptions.FooterMargin = 0.15;

            //reserves the header row (the first row of your spreadsheet) to appear in every printed page.
            workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 1);
        }

        protected void CreateHeader(DateTime FromDate, DateTime ToDate)
        {
            this.CreateHeader();

            //add period
            this.workSheet.HeadersFooters.FirstPage.Header.RightSection.Content += Environment.NewLine + "&" + (TITLE_FONT_SIZE - 10).ToString() + " ";
            // When both dates are equal, only the single date is shown, without the "Period"
            // label.
            if (FromDate.Equals(ToDate))
            {
                this.workSheet.HeadersFooters.FirstPage.Header.RightSection.Content += FromDate.ToShortDateString();
            }
            else
            {
                this.workSheet.HeadersFooters.FirstPage.Header.RightSection.Content += TranslationManager.Translate("ta_period", "Period", this.reportLang) + ": " + FromDate.ToShortDateString() + " - " + ToDate.ToShortDateString();
            }
        }

        protected void CreateHeader(String periodString)
        {
            this.CreateHeader();

            //add period
            this.workSheet.HeadersFooters.FirstPage.Header.RightSection.Content += Environment.NewLine + "&" + (TITLE_FONT_SIZE - 10).ToString() + " ";
            this.workSheet.HeadersFooters.FirstPage.Header.RightSection.Content += TranslationManager.Translate("ta_period", "Period", this.reportLang) + ": " + periodString;
        }

        protected void CreateFooter()
        {
            //https://www.gemboxsoftware.com/spreadsheet/examples/how-to-add-header-and-footer-to-page-259
            SheetHeaderFooter hf = workSheet.HeadersFooters;

            //https://www.gemboxsoftware.com/spreadsheet/features/add-header-footer-code-examples
            // Left section of footer will write current data and time.
            hf.FirstPage.Footer.LeftSection.Append(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());

            //Intranet user.
            if (this.creatorInfo.ShowOnReports)
            {
                // The creator's name is appended only when ShowOnReports is set; a tab separates
                // it from the timestamp.
                hf.FirstPage.Footer.LeftSection.Append("\t" + TranslationManager.Translate("csg_created_by", creatorInfo.Language) + ": " + creatorInfo.LastAndFirstName);
            }

            // Right section of footer will write page and total pages count.
            hf.FirstPage.Footer.RightSection
                .Append(TranslationManager.Translate("ta_page", "Page", this.reportLang) + " ")   // [translate:ta_page]
                .Append(HeaderFooterFieldType.PageNumberField)
                .Append("/")
                .Append(HeaderFooterFieldType.TotalPagesCountField);

            // Set footer for the other pages.
            hf.DefaultPage.Footer = hf.FirstPage.Footer;
        }
        #endregion

        #region Navigation

        #endregion

        /// <summary>
        /// Metoda racuna sirine stupca prema vrijednostima u kolonama
        /// </summary>
        protected void SetColumnWidths()
        {
            // Gives every used column an equal share, e.g. 4 columns get 0.25 each.
            var columns = workSheet.CalculateMaxUsedColumns();
            var width = (double)1 / columns;
            var columnWidths = new List<double>();
            for (int i = 0; i < columns; i++)
            {
                columnWidths.Add(width);
            }

            SetColumnWidths(columnWidths);
        }


        /// <summary>
        /// Metoda distribuira dano prostranstvo na n stupca
        /// Izvjesto se prvo mora generirati prije nego se koristi ova metoda
        /// </summary>
        /// <param name="relativeColumnWidths">Vrijeme su odnosi sirina</param>
        protected void SetColumnWidths(List<double> relativeColumnWidths)
        {
            // The sheet must already hold its data: the loop below walks workSheet.Rows.Count rows
            // and writes one cell past the last given column.
            var columns = relativeColumnWidths.Count;
            var rows = workSheet.Rows.Count;

            //set horizontal center
            workSheet.PrintOptions.HorizontalCentered = true;

            // The page width minus the left and right margins. It is converted from centimeters,
            // so it is assumed to be in that unit.
            double maxWidth = this.GetAvailableWidth();

            //convert to excel column width unit
            double decimalWidth = LengthUnitConverter.Convert(maxWidth, LengthUnit.Centimeter, LengthUnit.ZeroCharacterWidth);

            //Budžet od 100% podijelio sam na kolone prema predanim vrijednostima
            decimalWidth = decimalWidth - 5;

            //Column of 0 width cause too much jitter in spacings - so I reduce it to 98%.
            decimalWidth--;

            double[] colWidth = new double[columns];
            for (int i = 0; i < columns; i++)
            {
                // Each column receives its share of the budget minus 5. For example, a converted
                // width of 100 gives a budget of 94, so a share of 0.25 yields 23.5 - 5 = 18.5
                // units. The shares are expected to sum to about 1.
                colWidth[i] = decimalWidth * relativeColumnWidths[i] - 5;
            }
            
            //set column widhts
            for (int i = 0; i < colWidth.Length; i++)
            {
                workSheet.Columns[i].SetWidth(colWidth[i], LengthUnit.ZeroCharacterWidth);
            }

            //quick dirty solution for print bug
            //this model checks how many used columns exists in end of rows and push that value in one additional empty cell
            for (int i = 0; i < rows; i++)
            {
                // An empty value goes into column "columns", just after the last sized column, on
                // every existing row. A merge count of 0 and a null style leave formatting
                // unchanged.
                WriteData("", i, columns, 0, null);
            }

            //hide cell, too much space without this
            workSheet.Columns[columns].SetWidth(0, LengthUnit.ZeroCharacterWidth);
        }

        protected double GetAvailableWidth()
        {
            // The same margin values that CreateHeader sets, 0.3 on each side, reduce the usable
            // width.
            return workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin;
        }

        /// <summary>
        /// Metoda koja normalizira vrijednosti u role.
        /// Vrijednosti mogu biti npr. 10.9, 8.7, 5.6 ali bi moralo biti 0.4, 0.3, 0.3 u arrayu.
        /// Koristi se kad se imaju relativne vrijednosti
        /// </summary>
        /// <param name="values"></param>
        protected void NormalizeColumnPercentages(double[] values)
        {
            // The values are rescaled in place so that they sum to about 1 and can be passed to
            // SetColumnWidths.
            double sum = 0;
            //suma svih vrijednosti
            for (int i = 0; i < values.Length; i++)
            {
                sum = sum + values[i];
            }

            double fraction = 1 / sum;

            //wmnormalizacija
            for (int i = 0; i < values.Length; i++)
            {
                // Rounded to 4 decimals, so the sum can differ slightly from 1. For example, 10.9,
                // 8.7 and 5.6 have a sum of 25.2 and become 0.4325, 0.3452 and 0.2222.
                values[i] = Math.Round(values[i] * fraction, 4);
            }
        }
    }
}
