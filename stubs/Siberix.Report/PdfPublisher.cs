// Stand-in for Siberix.Report (not served): lays the report out with MigraDocCore and writes
// the PDF with PdfSharpCore. Sections become pages, grids tables, texts paragraphs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Shapes;
using Siberix.Report.Text;
using MColor = MigraDocCore.DocumentObjectModel.Color;
using MDocument = MigraDocCore.DocumentObjectModel.Document;
using MSection = MigraDocCore.DocumentObjectModel.Section;
using MParagraph = MigraDocCore.DocumentObjectModel.Paragraph;
using Style = Siberix.Report.Text.Style;

namespace Siberix.Report
{
    internal static class PdfPublisher
    {
        public static void Publish(Report report, string path)
        {
            PdfFonts.Register();
            var document = new MDocument();
            document.Info.Title = report.Info.Title ?? "";
            document.Info.Author = report.Info.Author ?? report.Info.Creator ?? "";
            document.Info.Subject = report.Info.Subject ?? "";
            document.Styles[StyleNames.Normal].Font.Name = PdfFonts.Family;
            foreach (var s in report.sections) AddSection(document, s);
            if (document.Sections.Count == 0) document.AddSection();
            var renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            using (var stream = File.Create(path)) renderer.PdfDocument.Save(stream, false);
        }

        private static void AddSection(MDocument document, SectionElement s)
        {
            var section = document.AddSection();
            var landscape = s.Orientation == Orientation.Landscape;
            section.PageSetup.PageWidth = Unit.FromPoint(s.Size.Width);
            section.PageSetup.PageHeight = Unit.FromPoint(s.Size.Height);
            section.PageSetup.Orientation = landscape ? MigraDocCore.DocumentObjectModel.Orientation.Landscape : MigraDocCore.DocumentObjectModel.Orientation.Portrait;
            float margin(float v) => v > 0 ? v : 30;
            section.PageSetup.LeftMargin = Unit.FromPoint(margin(s.Spacings.Left));
            section.PageSetup.RightMargin = Unit.FromPoint(margin(s.Spacings.Right));
            section.PageSetup.TopMargin = Unit.FromPoint(margin(s.Spacings.Top) + 20);
            section.PageSetup.BottomMargin = Unit.FromPoint(margin(s.Spacings.Bottom) + 20);
            double available = (landscape ? s.Size.Height : s.Size.Width) - margin(s.Spacings.Left) - margin(s.Spacings.Right);

            if (s.header != null)
            {
                // A repeated header goes on every page; the other one stands once, above the body.
                if (s.header.Repeat) AddItems(section.Headers.Primary, s.header.items, available);
                else AddItems(section, s.header.items, available);
            }
            AddItems(section, s.items, available);
            if (s.footer != null) AddItems(section.Footers.Primary, s.footer.items, available);
        }

        private static void AddItems(DocumentObject container, List<object> items, double available)
        {
            foreach (var item in items)
            {
                switch (item)
                {
                    case GridElement grid: AddGrid(container, grid, available); break;
                    case TextElement text: AddText(NewParagraph(container), text); break;
                    case PageNumberElement number: AddPageNumber(NewParagraph(container), number); break;
                    case ImageElement image:
                        // An image whose file exists becomes a paragraph holding only a space, and
                        // one without a file is dropped, so this stub never draws the picture,
                        // while the library's report places the image itself.
                        if (image.Image != null && File.Exists(image.Image.Path)) NewParagraph(container).AddText(" ");
                        break;
                    case GroupElement group: AddItems(container, group.items, available); break;
                }
            }
        }

        private static MParagraph NewParagraph(DocumentObject container)
        {
            switch (container)
            {
                case MSection s: return s.AddParagraph();
                case HeaderFooter hf: return hf.AddParagraph();
                case Cell c: return c.AddParagraph();
                default: throw new InvalidOperationException();
            }
        }

        private static Table NewTable(DocumentObject container)
        {
            switch (container)
            {
                case MSection s: return s.AddTable();
                case HeaderFooter hf: return hf.AddTable();
                case Cell c: return c.Elements.AddTable();
                default: throw new InvalidOperationException();
            }
        }

        private static MColor ToColor(Siberix.Graphics.Color c) => new MColor(c.R, c.G, c.B);

        private static void ApplyStyle(FormattedText run, Style style)
        {
            if (style == null) return;
            if (style.Font != null) { run.Font.Size = Unit.FromPoint(style.Font.Size); run.Font.Bold = style.Font.Bold; }
            if (style.Brush != null) run.Font.Color = ToColor(style.Brush.Color);
        }

        private static void AddText(MParagraph paragraph, TextElement text)
        {
            paragraph.Format.Alignment = text.Alignment == TextAlignment.Right ? ParagraphAlignment.Right : text.Alignment == TextAlignment.Center ? ParagraphAlignment.Center
                : text.Alignment == TextAlignment.Justify ? ParagraphAlignment.Justify : ParagraphAlignment.Left;
            foreach (var part in text.parts)
                ApplyStyle(paragraph.AddFormattedText(part.Key), part.Value ?? text.Style);
        }

        // "{0}" is the page, "{1}" the number of pages.
        private static void AddPageNumber(MParagraph paragraph, PageNumberElement number)
        {
            paragraph.Format.Alignment = number.Alignment == NumberAlignment.Far ? ParagraphAlignment.Right : number.Alignment == NumberAlignment.Center ? ParagraphAlignment.Center : ParagraphAlignment.Left;
            var template = number.Template ?? "{0}";
            var run = paragraph.AddFormattedText();
            ApplyStyle(run, number.Style);
            for (int i = 0; i < template.Length; i++)
            {
                if (template.Substring(i).StartsWith("{0}")) { run.AddPageField(); i += 2; }
                else if (template.Substring(i).StartsWith("{1}")) { run.AddNumPagesField(); i += 2; }
                else run.AddText(template[i].ToString());
            }
        }

        private static void SetBorder(MigraDocCore.DocumentObjectModel.Border target, Border source)
        {
            if (source?.Pen == null) return;
            target.Color = ToColor(source.Pen.Color);
            target.Width = Unit.FromPoint(Math.Max(0.25, source.Pen.Width / 2));
        }

        private static void AddGrid(DocumentObject container, GridElement grid, double available)
        {
            if (grid.columns.Count == 0) return;
            double width = grid.Width is RelativeWidth rw ? available * rw.Value / 100 : grid.Width is DirectWidth dw ? dw.Value : available;
            double direct = grid.columns.Sum(c => c.Width is DirectWidth d ? d.Value : 0);
            double relative = grid.columns.Sum(c => c.Width is DirectWidth ? 0 : (c.Width as RelativeWidth)?.Value ?? 1);
            var table = NewTable(container);
            foreach (var c in grid.columns)
            {
                double w = c.Width is DirectWidth d ? d.Value : Math.Max(0, width - direct) * ((c.Width as RelativeWidth)?.Value ?? 1) / Math.Max(relative, 0.001);
                table.AddColumn(Unit.FromPoint(Math.Max(w, 1)));
            }
            var rows = grid.headerRows.Select(r => new { Row = r, Heading = true }).Concat(grid.rows.Select(r => new { Row = r, Heading = false })).ToList();
            foreach (var r in rows) { var row = table.AddRow(); row.HeadingFormat = r.Heading; if (r.Row.Height is DirectHeight h) row.Height = Unit.FromPoint(h.Value); }
            // Cells fill the columns left to right, skipping those that a cell above spans into.
            var taken = new HashSet<long>();
            for (int ri = 0; ri < rows.Count; ri++)
            {
                int col = 0;
                foreach (var c in rows[ri].Row.cells)
                {
                    while (taken.Contains((long)ri << 16 | (uint)col)) col++;
                    if (col >= grid.columns.Count) break;
                    var cell = table.Rows[ri].Cells[col];
                    int across = Math.Max(1, Math.Min(c.ColSpan, grid.columns.Count - col));
                    int down = Math.Max(1, Math.Min(c.RowSpan, rows.Count - ri));
                    for (int a = 0; a < across; a++) for (int d = 0; d < down; d++) taken.Add((long)(ri + d) << 16 | (uint)(col + a));
                    if (across > 1) cell.MergeRight = across - 1;
                    if (down > 1) cell.MergeDown = down - 1;
                    if (c.Background?.Brush != null) cell.Shading.Color = ToColor(c.Background.Brush.Color);
                    var v = c.Alignment?.Vertical ?? VerticalAlignment.Default;
                    cell.VerticalAlignment = v == VerticalAlignment.Middle ? MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center : v == VerticalAlignment.Bottom ? MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom : MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Top;
                    if (c.Borders != null) { SetBorder(cell.Borders.Left, c.Borders.Left); SetBorder(cell.Borders.Right, c.Borders.Right); SetBorder(cell.Borders.Top, c.Borders.Top); SetBorder(cell.Borders.Bottom, c.Borders.Bottom); }
                    var h = c.Alignment?.Horizontal ?? HorizontalAlignment.Default;
                    foreach (var item in c.items)
                    {
                        if (item is TextElement t)
                        {
                            var p = cell.AddParagraph();
                            AddText(p, t);
                            if (t.Alignment == TextAlignment.Default || t.Alignment == TextAlignment.Left && h != HorizontalAlignment.Default && h != HorizontalAlignment.Left)
                                p.Format.Alignment = h == HorizontalAlignment.Right ? ParagraphAlignment.Right : h == HorizontalAlignment.Center ? ParagraphAlignment.Center : ParagraphAlignment.Left;
                            p.Format.LeftIndent = Unit.FromPoint(c.Paddings?.Left ?? 0);
                            p.Format.RightIndent = Unit.FromPoint(c.Paddings?.Right ?? 0);
                            p.Format.SpaceBefore = Unit.FromPoint(c.Paddings?.Top ?? 0);
                            p.Format.SpaceAfter = Unit.FromPoint(c.Paddings?.Bottom ?? 0);
                        }
                        else if (item is GridElement inner) AddGrid(cell, inner, table.Columns[col].Width.Point);
                    }
                    col += across;
                }
            }
            var b = grid.Borders;
            if (b != null && rows.Count > 0)
            {
                int last = rows.Count - 1, lastCol = grid.columns.Count - 1;
                for (int ri = 0; ri <= last; ri++) { SetBorder(table.Rows[ri].Cells[0].Borders.Left, b.Left); SetBorder(table.Rows[ri].Cells[lastCol].Borders.Right, b.Right); }
                for (int ci = 0; ci <= lastCol; ci++) { SetBorder(table.Rows[0].Cells[ci].Borders.Top, b.Top); SetBorder(table.Rows[last].Cells[ci].Borders.Bottom, b.Bottom); }
            }
        }
    }
}
