// Stand-in for GemBox.Spreadsheet (not served): writes the in-memory workbook through served
// packages: ClosedXML for xlsx, CsvHelper for csv, MigraDocCore/PdfSharpCore for pdf, and a plain
// HTML table for html.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ClosedXML.Excel;
using CsvHelper;
using CsvHelper.Configuration;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;

namespace GemBox.Spreadsheet
{
    internal static class Writers
    {
        private static int LastRow(ExcelWorksheet sheet) => sheet.cells.Count == 0 ? -1 : sheet.cells.Values.Max(c => c.RowIndex);
        private static int LastColumn(ExcelWorksheet sheet) => sheet.cells.Count == 0 ? -1 : sheet.cells.Values.Max(c => c.ColumnIndex);

        /// <summary>
        /// Number formats play no part in this stub. A value becomes text through the current
        /// culture, and a DateTime at midnight becomes a short date. GemBox instead shows each
        /// cell's value formatted with its number format when it saves to HTML or PDF.
        /// </summary>
        private static string Text(ExcelCell cell)
        {
            switch (cell?.Value)
            {
                case null: return "";
                case DateTime d: return d.TimeOfDay == TimeSpan.Zero ? d.ToShortDateString() : d.ToString(CultureInfo.CurrentCulture);
                default: return Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// In this stub, any selection other than EntireFile gives only the first worksheet. GemBox
        /// exports the active worksheet for SelectionType.ActiveSheet.
        /// </summary>
        private static IEnumerable<ExcelWorksheet> Selected(ExcelFile file, SelectionType selection)
            => selection == SelectionType.EntireFile ? file.Worksheets : file.Worksheets.Take(1);

        public static void WriteCsv(ExcelFile file, Stream stream, CsvSaveOptions options)
        {
            // This stub always writes the first worksheet to CSV, whichever sheet is active.
            // GemBox writes the active worksheet.
            var sheet = file.Worksheets.FirstOrDefault();
            var config = new CsvConfiguration(CultureInfo.CurrentCulture) { Delimiter = options.Separator.ToString(), Encoding = options.Encoding };
            if (options.QuoteMode == CsvQuoteMode.QuoteAll) config.ShouldQuote = _ => true;
            if (options.QuoteMode == CsvQuoteMode.QuoteNone) config.ShouldQuote = _ => false;
            using (var writer = new StreamWriter(stream, options.Encoding, 4096, true))
            using (var csv = new CsvWriter(writer, config))
            {
                if (sheet == null) return;
                int lastColumn = LastColumn(sheet);
                for (int r = 0; r <= LastRow(sheet); r++)
                {
                    for (int c = 0; c <= lastColumn; c++)
                    {
                        sheet.cells.TryGetValue(ExcelWorksheet.Key(r, c), out var cell);
                        csv.WriteField(Text(cell));
                    }
                    csv.NextRecord();
                }
            }
        }

        /// <summary>
        /// This stub writes only cell text and cell styles into the HTML tables, so worksheet
        /// pictures never reach the output. GemBox's HTML export can include pictures.
        /// </summary>
        public static void WriteHtml(ExcelFile file, Stream stream, HtmlSaveOptions options)
        {
            var html = new StringBuilder();
            bool fragment = options.HtmlType == HtmlType.HtmlFragment;
            if (!fragment) html.Append("<!DOCTYPE html><html><head><meta charset=\"").Append(options.Encoding.WebName).Append("\"></head><body>");
            foreach (var sheet in Selected(file, options.SelectionType))
            {
                html.Append("<table style=\"border-collapse:collapse\">");
                var covered = new HashSet<long>();
                int lastColumn = LastColumn(sheet);
                for (int r = 0; r <= LastRow(sheet); r++)
                {
                    html.Append("<tr>");
                    for (int c = 0; c <= lastColumn; c++)
                    {
                        if (covered.Contains(ExcelWorksheet.Key(r, c))) continue;
                        sheet.cells.TryGetValue(ExcelWorksheet.Key(r, c), out var cell);
                        var merge = sheet.merged.FirstOrDefault(m => m.FirstRowIndex == r && m.FirstColumnIndex == c);
                        html.Append("<td");
                        if (merge != null)
                        {
                            for (int mr = merge.FirstRowIndex; mr <= merge.LastRowIndex; mr++)
                                for (int mc = merge.FirstColumnIndex; mc <= merge.LastColumnIndex; mc++) covered.Add(ExcelWorksheet.Key(mr, mc));
                            html.Append(" colspan=\"").Append(merge.Width).Append("\" rowspan=\"").Append(merge.Height).Append('"');
                        }
                        if (options.WriteCellAddress) html.Append(" id=\"").Append(CellRange.ColumnName(c)).Append(r + 1).Append('"');
                        if (options.HtmlType != HtmlType.Simple) html.Append(" style=\"").Append(Css(sheet.EffectiveStyle(r, c))).Append('"');
                        html.Append('>').Append(WebUtility.HtmlEncode(Text(cell))).Append("</td>");
                    }
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }
            if (!fragment) html.Append("</body></html>");
            var bytes = options.Encoding.GetBytes(html.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Css(StyleValues v)
        {
            var css = new StringBuilder();
            if (v.FontWeight >= ExcelFont.BoldWeight) css.Append("font-weight:bold;");
            if (v.FontSize.HasValue) css.Append("font-size:").Append((v.FontSize.Value / 20).ToString(CultureInfo.InvariantCulture)).Append("pt;");
            if (v.FontColor.HasValue) css.Append("color:#").Append(v.FontColor.Value.ToHex()).Append(';');
            if (v.Fill.HasValue) css.Append("background-color:#").Append(v.Fill.Value.ToHex()).Append(';');
            if (v.HorizontalAlignment == HorizontalAlignmentStyle.Center) css.Append("text-align:center;");
            if (v.HorizontalAlignment == HorizontalAlignmentStyle.Right) css.Append("text-align:right;");
            foreach (var b in v.Borders.Where(b => b.Value.Value != LineStyle.None))
                css.Append("border-").Append(b.Key.ToString().ToLowerInvariant()).Append(":1px solid #").Append(b.Value.Key.ToHex()).Append(';');
            return css.ToString();
        }

        public static void WriteXlsx(ExcelFile file, Stream stream)
        {
            using (var book = new XLWorkbook())
            {
                // Only the title, author, company and subject built-in properties reach the xlsx
                // file here. GemBox saves the workbook's other document properties as well.
                var props = file.DocumentProperties.BuiltIn;
                if (props.TryGetValue(BuiltInDocumentProperties.Title, out var title)) book.Properties.Title = title;
                if (props.TryGetValue(BuiltInDocumentProperties.Author, out var author)) book.Properties.Author = author;
                if (props.TryGetValue(BuiltInDocumentProperties.Company, out var company)) book.Properties.Company = company;
                if (props.TryGetValue(BuiltInDocumentProperties.Subject, out var subject)) book.Properties.Subject = subject;
                foreach (var sheet in file.Worksheets) WriteSheet(book.Worksheets.Add(SheetName(sheet.Name, book)), sheet);
                if (book.Worksheets.Count == 0) book.Worksheets.Add("Sheet1");
                book.SaveAs(stream);
            }
        }

        // Sheet names are at most 31 characters, without []:*?/\ and unique.
        private static string SheetName(string name, XLWorkbook book)
        {
            var clean = new string((name ?? "Sheet").Where(ch => "[]:*?/\\".IndexOf(ch) < 0).ToArray());
            if (clean.Length == 0) clean = "Sheet";
            if (clean.Length > 31) clean = clean.Substring(0, 31);
            var unique = clean;
            for (int i = 2; book.Worksheets.Contains(unique); i++) unique = clean.Substring(0, Math.Min(clean.Length, 28)) + "(" + i + ")";
            return unique;
        }

        private static void WriteSheet(IXLWorksheet ws, ExcelWorksheet sheet)
        {
            if (sheet.DefaultRowHeight > 0) ws.RowHeight = sheet.DefaultRowHeight;
            foreach (var column in sheet.columns.Values)
            {
                if (column.Width >= 0) ws.Column(column.Index + 1).Width = column.Width / 256.0;
                if (column.Hidden) ws.Column(column.Index + 1).Hide();
                if (column.OutlineLevel > 0) ws.Column(column.Index + 1).OutlineLevel = column.OutlineLevel;
                if (column.Collapsed) ws.Column(column.Index + 1).Collapse();
            }
            foreach (var row in sheet.rows.Values)
            {
                if (row.Height >= 0) ws.Row(row.Index + 1).Height = row.Height / 20.0;
                if (row.Hidden) ws.Row(row.Index + 1).Hide();
                if (row.OutlineLevel > 0) ws.Row(row.Index + 1).OutlineLevel = row.OutlineLevel;
                if (row.Collapsed) ws.Row(row.Index + 1).Collapse();
            }
            foreach (var cell in sheet.cells.Values)
            {
                var xl = ws.Cell(cell.RowIndex + 1, cell.ColumnIndex + 1);
                switch (cell.Value)
                {
                    case null: break;
                    case string s: xl.Value = s; break;
                    case bool b: xl.Value = b; break;
                    case DateTime d: xl.Value = d; break;
                    case TimeSpan t: xl.Value = t; break;
                    case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _: case ulong _: case float _: case double _: case decimal _:
                        xl.Value = Convert.ToDouble(cell.Value, CultureInfo.InvariantCulture); break;
                    default: xl.Value = Convert.ToString(cell.Value, CultureInfo.CurrentCulture); break;
                }
                if (!string.IsNullOrEmpty(cell.Formula)) xl.FormulaA1 = cell.Formula.TrimStart('=');
                ApplyStyle(xl.Style, sheet.EffectiveStyle(cell.RowIndex, cell.ColumnIndex));
                if (cell.Comment != null) xl.GetComment().AddText(cell.Comment.Text ?? "");
                if (cell.Hyperlink != null && !string.IsNullOrEmpty(cell.Hyperlink.Location))
                    xl.SetHyperlink(cell.Hyperlink.IsExternal ? new XLHyperlink(new Uri(cell.Hyperlink.Location)) : new XLHyperlink(cell.Hyperlink.Location));
                if (cell.runs.Count > 0 && cell.Value is string text) WriteRuns(xl, text, cell);
            }
            foreach (var m in sheet.merged)
                ws.Range(m.FirstRowIndex + 1, m.FirstColumnIndex + 1, m.LastRowIndex + 1, m.LastColumnIndex + 1).Merge();

            var p = sheet.PrintOptions;
            ws.PageSetup.PageOrientation = p.Portrait ? XLPageOrientation.Portrait : XLPageOrientation.Landscape;
            ws.PageSetup.PaperSize = p.PaperType == PaperType.Letter ? XLPaperSize.LetterPaper : p.PaperType == PaperType.A3 ? XLPaperSize.A3Paper : p.PaperType == PaperType.A5 ? XLPaperSize.A5Paper : XLPaperSize.A4Paper;
            ws.PageSetup.Margins.Top = p.TopMargin;
            ws.PageSetup.Margins.Bottom = p.BottomMargin;
            ws.PageSetup.Margins.Left = p.LeftMargin;
            ws.PageSetup.Margins.Right = p.RightMargin;
            ws.PageSetup.Margins.Header = p.HeaderMargin;
            ws.PageSetup.Margins.Footer = p.FooterMargin;
            if (p.FitWorksheetWidthToPages > 0 || p.FitWorksheetHeightToPages > 0) ws.PageSetup.FitToPages(p.FitWorksheetWidthToPages, p.FitWorksheetHeightToPages);
            ws.PageSetup.ShowGridlines = p.PrintGridlines;
            ws.PageSetup.CenterHorizontally = p.HorizontalCentered;
            ws.PageSetup.CenterVertically = p.VerticalCentered;
            foreach (var row in sheet.HorizontalPageBreaks) ws.PageSetup.AddHorizontalPageBreak(row + 1);
            foreach (var column in sheet.VerticalPageBreaks) ws.PageSetup.AddVerticalPageBreak(column + 1);
            if (sheet.PrintTitleRows > 0) ws.PageSetup.SetRowsToRepeatAtTop(1, sheet.PrintTitleRows);

            var hf = sheet.HeadersFooters.DefaultPage;
            AddText(ws.PageSetup.Header.Left, hf.Header.LeftSection);
            AddText(ws.PageSetup.Header.Center, hf.Header.CenterSection);
            AddText(ws.PageSetup.Header.Right, hf.Header.RightSection);
            AddText(ws.PageSetup.Footer.Left, hf.Footer.LeftSection);
            AddText(ws.PageSetup.Footer.Center, hf.Footer.CenterSection);
            AddText(ws.PageSetup.Footer.Right, hf.Footer.RightSection);

            foreach (var picture in sheet.Pictures)
            {
                var pos = picture.Position;
                var xp = ws.AddPicture(picture.PictureStream).MoveTo(ws.Cell(pos.Row + 1, pos.Column + 1), (int)LengthUnitConverter.Convert(pos.Left, LengthUnit.Point, LengthUnit.Pixel), (int)LengthUnitConverter.Convert(pos.Top, LengthUnit.Point, LengthUnit.Pixel));
                if (pos.WidthPoints > 0) xp.WithSize((int)LengthUnitConverter.Convert(pos.WidthPoints, LengthUnit.Point, LengthUnit.Pixel), (int)LengthUnitConverter.Convert(pos.HeightPoints, LengthUnit.Point, LengthUnit.Pixel));
                else if (pos.To != null) xp.MoveTo(ws.Cell(pos.From.Row.Index + 1, pos.From.Column.Index + 1), ws.Cell(pos.To.Row.Index + 1, pos.To.Column.Index + 1));
            }
        }

        // Text whose parts have fonts of their own (ExcelCell.GetCharacters) becomes rich text.
        private static void WriteRuns(IXLCell xl, string text, ExcelCell cell)
        {
            var rich = xl.GetRichText();
            rich.ClearText();
            var bounds = new SortedSet<int> { 0, text.Length };
            foreach (var run in cell.runs) { bounds.Add(Math.Max(0, Math.Min(text.Length, run.Value.Start))); bounds.Add(Math.Max(0, Math.Min(text.Length, run.Value.Start + run.Value.Length))); }
            var cuts = bounds.ToList();
            var baseStyle = cell.Sheet.EffectiveStyle(cell.RowIndex, cell.ColumnIndex);
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                if (cuts[i + 1] <= cuts[i]) continue;
                var part = rich.AddText(text.Substring(cuts[i], cuts[i + 1] - cuts[i]));
                var v = baseStyle.Clone();
                foreach (var run in cell.runs.Where(r => r.Value.Start <= cuts[i] && cuts[i] < r.Value.Start + r.Value.Length)) v.Overlay(run.Value.style.values);
                if (v.FontSize.HasValue) part.FontSize = v.FontSize.Value / 20;
                if (v.FontWeight.HasValue) part.Bold = v.FontWeight.Value >= ExcelFont.BoldWeight;
                if (v.FontItalic.HasValue) part.Italic = v.FontItalic.Value;
                if (v.FontName != null) part.FontName = v.FontName;
                if (v.FontColor.HasValue) part.FontColor = Color(v.FontColor.Value);
            }
        }

        /// <summary>Lets ClosedXML work out the formulas and copies their results into the cells.</summary>
        public static void Calculate(ExcelFile file)
        {
            // The results come from ClosedXML's calculation engine, not from a calculation engine
            // of GemBox's own. The stub first writes the whole workbook to xlsx in memory and
            // reloads it, so the set of supported functions is ClosedXML's. A result that is
            // neither a number, a boolean, a date nor text, such as an error or a blank, is stored
            // as null.
            var withFormulas = file.Worksheets.SelectMany(s => s.cells.Values).Where(c => !string.IsNullOrEmpty(c.Formula)).ToList();
            if (withFormulas.Count == 0) return;
            using (var stream = new MemoryStream())
            {
                WriteXlsx(file, stream);
                stream.Position = 0;
                using (var book = new XLWorkbook(stream))
                {
                    book.RecalculateAllFormulas();
                    int index = 0;
                    foreach (var sheet in file.Worksheets)
                    {
                        var ws = book.Worksheet(++index);
                        foreach (var cell in sheet.cells.Values.Where(c => !string.IsNullOrEmpty(c.Formula)))
                        {
                            var value = ws.Cell(cell.RowIndex + 1, cell.ColumnIndex + 1).Value;
                            cell.Value = value.IsNumber ? value.GetNumber() : value.IsBoolean ? value.GetBoolean() : value.IsDateTime ? value.GetDateTime() : value.IsText ? value.GetText() : (object)null;
                        }
                    }
                }
            }
        }

        private static void AddText(IXLHFItem item, HeaderFooterSection section)
        {
            // Removing "&G" drops pictures from xlsx headers and footers in this stub, whereas
            // GemBox keeps a picture added to a header or footer section.
            if (!string.IsNullOrEmpty(section.Content)) item.AddText(section.Content.Replace("&G", ""), XLHFOccurrence.AllPages);
        }

        private static XLBorderStyleValues Line(LineStyle style)
        {
            switch (style)
            {
                case LineStyle.Thin: return XLBorderStyleValues.Thin;
                case LineStyle.Medium: return XLBorderStyleValues.Medium;
                case LineStyle.Thick: return XLBorderStyleValues.Thick;
                case LineStyle.Dotted: return XLBorderStyleValues.Dotted;
                case LineStyle.Dashed: return XLBorderStyleValues.Dashed;
                case LineStyle.Double: return XLBorderStyleValues.Double;
                case LineStyle.Hair: return XLBorderStyleValues.Hair;
                case LineStyle.MediumDashed: return XLBorderStyleValues.MediumDashed;
                case LineStyle.DashDot: return XLBorderStyleValues.DashDot;
                case LineStyle.MediumDashDot: return XLBorderStyleValues.MediumDashDot;
                case LineStyle.DashDotDot: return XLBorderStyleValues.DashDotDot;
                case LineStyle.MediumDashDotDot: return XLBorderStyleValues.MediumDashDotDot;
                case LineStyle.SlantedDashDot: return XLBorderStyleValues.SlantDashDot;
                default: return XLBorderStyleValues.None;
            }
        }

        private static XLColor Color(SpreadsheetColor c) => XLColor.FromArgb(c.R, c.G, c.B);

        private static void ApplyStyle(IXLStyle xl, StyleValues v)
        {
            if (v.FontSize.HasValue) xl.Font.FontSize = v.FontSize.Value / 20;
            if (v.FontWeight.HasValue) xl.Font.Bold = v.FontWeight.Value >= ExcelFont.BoldWeight;
            if (v.FontItalic.HasValue) xl.Font.Italic = v.FontItalic.Value;
            if (v.FontName != null) xl.Font.FontName = v.FontName;
            if (v.FontColor.HasValue) xl.Font.FontColor = Color(v.FontColor.Value);
            if (v.Fill.HasValue) xl.Fill.BackgroundColor = Color(v.Fill.Value);
            if (v.WrapText.HasValue) xl.Alignment.WrapText = v.WrapText.Value;
            if (v.ShrinkToFit.HasValue) xl.Alignment.ShrinkToFit = v.ShrinkToFit.Value;
            if (!string.IsNullOrEmpty(v.NumberFormat)) xl.NumberFormat.Format = v.NumberFormat;
            if (v.Indent.HasValue) xl.Alignment.Indent = v.Indent.Value;
            if (v.Rotation.HasValue) xl.Alignment.TextRotation = v.Rotation.Value;
            if (v.IsTextVertical == true) xl.Alignment.TopToBottom = true;
            if (v.Locked.HasValue) xl.Protection.Locked = v.Locked.Value;
            if (v.FormulaHidden.HasValue) xl.Protection.Hidden = v.FormulaHidden.Value;
            if (v.QuotePrefix == true) xl.IncludeQuotePrefix = true;
            if (v.HorizontalAlignment.HasValue)
                xl.Alignment.Horizontal = (XLAlignmentHorizontalValues)Enum.Parse(typeof(XLAlignmentHorizontalValues), v.HorizontalAlignment.Value.ToString());
            if (v.VerticalAlignment.HasValue)
                xl.Alignment.Vertical = (XLAlignmentVerticalValues)Enum.Parse(typeof(XLAlignmentVerticalValues), v.VerticalAlignment.Value.ToString());
            foreach (var b in v.Borders)
            {
                var line = Line(b.Value.Value);
                var color = Color(b.Value.Key);
                switch (b.Key)
                {
                    case MultipleBorders.Top: xl.Border.TopBorder = line; xl.Border.TopBorderColor = color; break;
                    case MultipleBorders.Bottom: xl.Border.BottomBorder = line; xl.Border.BottomBorderColor = color; break;
                    case MultipleBorders.Left: xl.Border.LeftBorder = line; xl.Border.LeftBorderColor = color; break;
                    case MultipleBorders.Right: xl.Border.RightBorder = line; xl.Border.RightBorderColor = color; break;
                    default: xl.Border.DiagonalBorder = line; xl.Border.DiagonalBorderColor = color; xl.Border.DiagonalUp = b.Key == MultipleBorders.DiagonalUp; xl.Border.DiagonalDown = b.Key == MultipleBorders.DiagonalDown; break;
                }
            }
        }

        public static void WritePdf(ExcelFile file, Stream stream, PdfSaveOptions options)
        {
            PdfFonts.Register();
            var document = new Document();
            if (file.DocumentProperties.BuiltIn.TryGetValue(BuiltInDocumentProperties.Title, out var title)) document.Info.Title = title;
            if (file.DocumentProperties.BuiltIn.TryGetValue(BuiltInDocumentProperties.Author, out var author)) document.Info.Author = author;
            document.Styles[StyleNames.Normal].Font.Name = PdfFonts.Family;
            foreach (var sheet in Selected(file, options.SelectionType)) AddSheet(document, sheet);
            if (document.Sections.Count == 0) document.AddSection();
            var renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(stream, false);
        }

        /// <summary>
        /// This stub does not carry worksheet pictures or manual page breaks into the PDF; each
        /// sheet becomes one table in its own section. GemBox's PDF export draws pictures and
        /// honours page breaks.
        /// </summary>
        private static void AddSheet(Document document, ExcelWorksheet sheet)
        {
            var p = sheet.PrintOptions;
            var section = document.AddSection();
            section.PageSetup.PageFormat = p.PaperType == PaperType.Letter ? PageFormat.Letter : p.PaperType == PaperType.A3 ? PageFormat.A3 : p.PaperType == PaperType.A5 ? PageFormat.A5 : PageFormat.A4;
            section.PageSetup.Orientation = p.Portrait ? Orientation.Portrait : Orientation.Landscape;
            section.PageSetup.TopMargin = Unit.FromInch(p.TopMargin);
            section.PageSetup.BottomMargin = Unit.FromInch(p.BottomMargin);
            section.PageSetup.LeftMargin = Unit.FromInch(p.LeftMargin);
            section.PageSetup.RightMargin = Unit.FromInch(p.RightMargin);
            section.PageSetup.HeaderDistance = Unit.FromInch(p.HeaderMargin);
            section.PageSetup.FooterDistance = Unit.FromInch(p.FooterMargin);
            var hf = sheet.HeadersFooters.DefaultPage;
            AddHeaderFooter(section.Headers.Primary.AddParagraph(), hf.Header);
            AddHeaderFooter(section.Footers.Primary.AddParagraph(), hf.Footer);

            int lastRow = LastRow(sheet), lastColumn = LastColumn(sheet);
            if (lastRow < 0) return;
            var table = section.AddTable();
            table.Borders.Visible = p.PrintGridlines;
            double available = LengthUnitConverter.Convert(p.PageWidth - p.LeftMargin - p.RightMargin, LengthUnit.Inch, LengthUnit.Point);
            var widths = Enumerable.Range(0, lastColumn + 1).Select(c => sheet.columns.TryGetValue(c, out var col) && col.Hidden ? 0.1 : sheet.Column(c).GetWidth(LengthUnit.Point)).ToList();
            double scale = widths.Sum() > available ? available / widths.Sum() : 1;
            foreach (var w in widths) table.AddColumn(Unit.FromPoint(Math.Max(w * scale, 0.1)));
            var covered = new HashSet<long>();
            for (int r = 0; r <= lastRow; r++)
            {
                var row = table.AddRow();
                if (r < sheet.PrintTitleRows) row.HeadingFormat = true;
                if (sheet.rows.TryGetValue(r, out var sheetRow) && sheetRow.Height >= 0) row.Height = Unit.FromPoint(sheetRow.Height / 20.0);
                else if (sheet.DefaultRowHeight > 0) row.Height = Unit.FromPoint(sheet.DefaultRowHeight);
                for (int c = 0; c <= lastColumn; c++)
                {
                    if (covered.Contains(ExcelWorksheet.Key(r, c))) continue;
                    var cell = row.Cells[c];
                    var v = sheet.EffectiveStyle(r, c);
                    sheet.cells.TryGetValue(ExcelWorksheet.Key(r, c), out var sheetCell);
                    var merge = sheet.merged.FirstOrDefault(m => m.FirstRowIndex == r && m.FirstColumnIndex == c);
                    if (merge != null)
                    {
                        for (int mr = merge.FirstRowIndex; mr <= merge.LastRowIndex; mr++)
                            for (int mc = merge.FirstColumnIndex; mc <= merge.LastColumnIndex; mc++) covered.Add(ExcelWorksheet.Key(mr, mc));
                        cell.MergeRight = Math.Min(merge.LastColumnIndex, lastColumn) - c;
                        cell.MergeDown = Math.Min(merge.LastRowIndex, lastRow) - r;
                    }
                    if (v.Fill.HasValue) cell.Shading.Color = PdfColor(v.Fill.Value);
                    cell.VerticalAlignment = v.VerticalAlignment == VerticalAlignmentStyle.Top ? VerticalAlignment.Top : v.VerticalAlignment == VerticalAlignmentStyle.Center ? VerticalAlignment.Center : VerticalAlignment.Bottom;
                    foreach (var b in v.Borders.Where(b => b.Value.Value != LineStyle.None))
                    {
                        var border = b.Key == MultipleBorders.Top ? cell.Borders.Top : b.Key == MultipleBorders.Bottom ? cell.Borders.Bottom : b.Key == MultipleBorders.Left ? cell.Borders.Left : b.Key == MultipleBorders.Right ? cell.Borders.Right : null;
                        if (border == null) continue;
                        border.Color = PdfColor(b.Value.Key);
                        border.Width = b.Value.Value == LineStyle.Thick ? 1.5 : b.Value.Value == LineStyle.Medium ? 1 : 0.5;
                    }
                    var text = Text(sheetCell);
                    if (text.Length == 0) continue;
                    var paragraph = cell.AddParagraph(text);
                    paragraph.Format.Font.Size = Unit.FromPoint((v.FontSize ?? 220) / 20);
                    paragraph.Format.Font.Bold = v.FontWeight >= ExcelFont.BoldWeight;
                    paragraph.Format.Font.Italic = v.FontItalic == true;
                    if (v.FontColor.HasValue) paragraph.Format.Font.Color = PdfColor(v.FontColor.Value);
                    var h = v.HorizontalAlignment ?? (sheetCell.ValueType == CellValueType.String ? HorizontalAlignmentStyle.Left : HorizontalAlignmentStyle.Right);
                    paragraph.Format.Alignment = h == HorizontalAlignmentStyle.Center || h == HorizontalAlignmentStyle.CenterAcrossSelection ? ParagraphAlignment.Center
                        : h == HorizontalAlignmentStyle.Right ? ParagraphAlignment.Right : h == HorizontalAlignmentStyle.Justify ? ParagraphAlignment.Justify : ParagraphAlignment.Left;
                }
            }
        }

        private static MigraDocCore.DocumentObjectModel.Color PdfColor(SpreadsheetColor c) => new MigraDocCore.DocumentObjectModel.Color(c.R, c.G, c.B);

        // Header and footer codes: "&P" page, "&N" pages, "&D"/"&T" date and time, "&A" sheet,
        // "&&" an ampersand, "&" and digits a font size, "&G" a picture (left out).
        private static void AddHeaderFooter(Paragraph paragraph, HeaderFooterPageContent content)
        {
            var parts = new[] { content.LeftSection, content.CenterSection, content.RightSection }.Where(s => !string.IsNullOrEmpty(s.Content)).ToList();
            for (int i = 0; i < parts.Count; i++)
            {
                if (i > 0) paragraph.AddTab();
                var s = parts[i].Content;
                var text = new StringBuilder();
                for (int k = 0; k < s.Length; k++)
                {
                    if (s[k] != '&' || k + 1 >= s.Length) { text.Append(s[k]); continue; }
                    char code = s[++k];
                    if (char.IsDigit(code)) { while (k + 1 < s.Length && char.IsDigit(s[k + 1])) k++; continue; }
                    if (code == '&') { text.Append('&'); continue; }
                    paragraph.AddText(text.ToString()); text.Clear();
                    switch (code)
                    {
                        case 'P': paragraph.AddPageField(); break;
                        case 'N': paragraph.AddNumPagesField(); break;
                        case 'D': paragraph.AddText(DateTime.Now.ToShortDateString()); break;
                        case 'T': paragraph.AddText(DateTime.Now.ToShortTimeString()); break;
                    }
                }
                paragraph.AddText(text.ToString());
            }
        }
    }
}
