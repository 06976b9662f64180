// Stand-in for Siberix.Report (not served): the document model that the report code builds
// (sections, headers, footers, grids, texts, images, lines). Report.Publish hands the layout on
// to MigraDocCore/PdfSharpCore (see PdfPublisher.cs).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;
using Siberix.Report.Grid;
using Siberix.Report.Section;
using Siberix.Report.Shapes;
using Siberix.Report.Text;

namespace Siberix.Report
{
    public enum HorizontalAlignment { Default, Left, Center, Right }
    public enum VerticalAlignment { Default, Top, Middle, Center = Middle, Bottom }
    public enum TextAlignment { Default, Left, Center, Right, Justify }
    public enum NumberAlignment { Near, Center, Far, Right = Far }
    public enum Orientation { Default, Portrait, Landscape }
    public enum FileFormat { Pdf, PDF = Pdf }

    public class PageSize
    {
        public PageSize(float width, float height) { Width = width; Height = height; }
        /// <summary>Size in points (portrait).</summary>
        public float Width { get; }
        public float Height { get; }
        public static PageSize A4 => new PageSize(595, 842);
        public static PageSize A3 => new PageSize(842, 1191);
        public static PageSize Letter => new PageSize(612, 792);
    }

    public abstract class Width { }

    /// <summary>A share of the width, relative to the other shares (or a percentage of the page for a grid).</summary>
    public class RelativeWidth : Width
    {
        public RelativeWidth(float value) { Value = value; }
        public float Value { get; }
    }

    /// <summary>A width in points.</summary>
    public class DirectWidth : Width
    {
        public DirectWidth(float value) { Value = value; }
        public float Value { get; }
    }

    public abstract class Height { }

    /// <summary>A height in points.</summary>
    public class DirectHeight : Height
    {
        public DirectHeight(float value) { Value = value; }
        public float Value { get; }
    }

    public class Alignment
    {
        public Alignment() { }
        public Alignment(HorizontalAlignment horizontal, VerticalAlignment vertical) { Horizontal = horizontal; Vertical = vertical; }
        public HorizontalAlignment Horizontal { get; set; }
        public VerticalAlignment Vertical { get; set; }
    }

    /// <summary>Space inside (paddings) or around (spacings) an element, in points.</summary>
    public class Paddings
    {
        public Paddings() { }
        public Paddings(float all) { All = all; }
        public Paddings(float horizontal, float vertical) { Horizontal = horizontal; Vertical = vertical; }
        public Paddings(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float All { get => Left; set { Left = Top = Right = Bottom = value; } }
        public float Horizontal { get => Left; set { Left = Right = value; } }
        public float Vertical { get => Top; set { Top = Bottom = value; } }
    }

    public class Spacings : Paddings
    {
        public Spacings() { }
        public Spacings(float all) : base(all) { }
    }

    public class Border
    {
        public Border(Pen pen) { Pen = pen; }
        public Pen Pen { get; set; }
    }

    public class Corner
    {
        public Corner() { }
        public Corner(Pen pen, float radius) { Pen = pen; Radius = radius; }
        public Pen Pen { get; set; }
        public float Radius { get; set; }
    }

    public class Corners
    {
        public Corners() { }
        public Corners(Pen pen, float radius) { TopLeft = new Corner(pen, radius); TopRight = new Corner(pen, radius); BottomLeft = new Corner(pen, radius); BottomRight = new Corner(pen, radius); }
        public Corner TopLeft { get; set; } = new Corner();
        public Corner TopRight { get; set; } = new Corner();
        public Corner BottomLeft { get; set; } = new Corner();
        public Corner BottomRight { get; set; } = new Corner();
    }

    public class Borders
    {
        public Borders() { }
        public Borders(Pen pen) { Left = Right = Top = Bottom = new Border(pen); }
        public Borders(Pen pen, float radius) : this(pen) { Corners = new Corners(pen, radius); }
        public Border Left { get; set; }
        public Border Right { get; set; }
        public Border Top { get; set; }
        public Border Bottom { get; set; }
        public Corners Corners { get; set; } = new Corners();
        public Border All { get => Left; set { Left = Right = Top = Bottom = value; } }
    }

    public class Background
    {
        public Background() { }
        public Background(Siberix.Graphics.Color color) { Brush = new SolidColorBrush(color); }
        public Background(Brush brush) { Brush = brush; }
        public Brush Brush { get; set; }
    }

    public class ReportInfo
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Creator { get; set; }
        public string Copyright { get; set; }
        public DateTime Created { get; set; } = DateTime.Now;
    }

    /// <summary>A drawing surface of a template (the program leaves it as it is).</summary>
    public interface ICanvas { }

    /// <summary>A place of a template (the program leaves it as it is).</summary>
    public interface ISite { }

    /// <summary>Receives the named places of a loaded template so that the program fills them.</summary>
    public interface ICallback
    {
        void OnInjector(string name, ICanvas canvas);
        void OnInjector(string name, ISite site);
        void OnInjector(string name, IGroup group);
        void OnInjector(string name, IText text, Style style, Hyperlink hyperlink);
        string OnMergeCode(string name);
    }

    /// <summary>Something that holds grids, texts, images and lines, one below the other.</summary>
    public interface IGroup
    {
        Spacings Spacings { get; }
        Alignment Alignment { get; }
        ShapeCollection Shapes { get; }
        IGrid AddGrid();
        IGrid AddGrid(float x, float y);
        IText AddText();
        IText AddText(float x, float y);
        IImage AddImage(Siberix.Graphics.Image image, float x, float y);
    }

    public interface IImage
    {
        Width Width { get; set; }
        Height Height { get; set; }
        Spacings Spacings { get; }
    }

    internal class ImageElement : IImage
    {
        public Siberix.Graphics.Image Image;
        public Width Width { get; set; }
        public Height Height { get; set; }
        public Spacings Spacings { get; } = new Spacings();
    }

    public class Report
    {
        internal readonly List<SectionElement> sections = new List<SectionElement>();

        public ReportInfo Info { get; } = new ReportInfo();
        public ICallback Callback { get; set; }

        public ISection AddSection()
        {
            var section = new SectionElement();
            sections.Add(section);
            return section;
        }

        /// <summary>Reads a template: an XML file whose &lt;section&gt; elements hold &lt;group name=".."/&gt;
        /// and &lt;text name=".."&gt; elements; each name is handed to the Callback to be filled.</summary>
        public void Load(string path)
        {
            var root = XDocument.Load(path).Root;
            foreach (var s in root.Name.LocalName == "section" ? new[] { root } : root.Elements("section"))
            {
                var section = (SectionElement)AddSection();
                if ((string)s.Attribute("orientation") == "landscape") section.Orientation = Orientation.Landscape;
                foreach (var e in s.Elements())
                {
                    var name = (string)e.Attribute("name");
                    if (e.Name.LocalName == "group")
                    {
                        var group = new GroupElement();
                        section.items.Add(group);
                        Callback?.OnInjector(name, group);
                    }
                    else if (e.Name.LocalName == "text")
                    {
                        var text = section.AddText();
                        var style = new Style(new Arial(10), Brushes.Black);
                        if (!string.IsNullOrEmpty(e.Value)) text.AddContent(e.Value, style);
                        if (name != null) Callback?.OnInjector(name, text, style, null);
                    }
                }
            }
        }

        public void Publish(string path) => Publish(path, FileFormat.Pdf);

        public void Publish(string path, FileFormat format) => PdfPublisher.Publish(this, path);
    }

    /// <summary>Base of the elements that hold other elements.</summary>
    internal class GroupElement : IGroup
    {
        internal readonly List<object> items = new List<object>();

        public Spacings Spacings { get; } = new Spacings();
        public Alignment Alignment { get; } = new Alignment();
        public ShapeCollection Shapes { get; } = new ShapeCollection();

        public IGrid AddGrid() { var g = new GridElement(); items.Add(g); return g; }
        public IGrid AddGrid(float x, float y) { var g = new GridElement { X = x, Y = y }; items.Add(g); return g; }
        public IText AddText() { var t = new TextElement(); items.Add(t); return t; }
        public IText AddText(float x, float y) { var t = new TextElement { X = x, Y = y }; items.Add(t); return t; }
        /// <summary>
        /// The x and y are discarded here and the image joins the items in order, unlike the
        /// library, which places it at those coordinates.
        /// </summary>
        public IImage AddImage(Siberix.Graphics.Image image, float x, float y) { var i = new ImageElement { Image = image }; items.Add(i); return i; }
    }
}


namespace Siberix.Report.Section
{
    public interface ISection : IGroup
    {
        PageSize Size { get; set; }
        Orientation Orientation { get; set; }
        IHeader AddHeader();
        IFooter AddFooter();
    }

    public interface IHeader : IGroup
    {
        bool Repeat { get; set; }
    }

    public interface IFooter : IGroup
    {
        bool Repeat { get; set; }
        IPageNumber AddPageNumber(float x, float y);
    }

    /// <summary>"{0}" in the template is the page, "{1}" the number of pages.</summary>
    public interface IPageNumber
    {
        Style Style { get; set; }
        string Template { get; set; }
        NumberAlignment Alignment { get; set; }
    }

    internal class SectionElement : GroupElement, ISection
    {
        internal HeaderFooterElement header;
        internal HeaderFooterElement footer;
        public PageSize Size { get; set; } = PageSize.A4;
        public Orientation Orientation { get; set; }
        public IHeader AddHeader() => header = new HeaderFooterElement();
        public IFooter AddFooter() => footer = new HeaderFooterElement();
    }

    internal class HeaderFooterElement : GroupElement, IHeader, IFooter
    {
        public bool Repeat { get; set; }
        public IPageNumber AddPageNumber(float x, float y) { var n = new PageNumberElement(); items.Add(n); return n; }
    }

    internal class PageNumberElement : IPageNumber
    {
        public Style Style { get; set; }
        public string Template { get; set; } = "{0}";
        public NumberAlignment Alignment { get; set; }
    }
}

namespace Siberix.Report.Shapes
{
    public interface ILine
    {
        Pen Pen { get; set; }
        float X1 { get; set; }
        float Y1 { get; set; }
        float X2 { get; set; }
        float Y2 { get; set; }
    }

    internal class LineElement : ILine
    {
        public Pen Pen { get; set; }
        public float X1 { get; set; }
        public float Y1 { get; set; }
        public float X2 { get; set; }
        public float Y2 { get; set; }
    }

    public class ShapeCollection
    {
        internal readonly List<ILine> lines = new List<ILine>();
        /// <summary>
        /// Lines are only collected in this stub; PdfPublisher never reads this list, so none of
        /// them appears in the PDF, unlike the library, which draws them.
        /// </summary>
        public ILine AddLine() { var l = new LineElement(); lines.Add(l); return l; }
    }
}

namespace Siberix.Report.Text
{
    public class Style
    {
        public Style(Font font, Brush brush) { Font = font; Brush = brush; }
        public Font Font { get; set; }
        public Brush Brush { get; set; }
    }

    public class Hyperlink
    {
        public Hyperlink(string url) { Url = url; }
        public string Url { get; }
    }

    public interface IText
    {
        Style Style { get; set; }
        TextAlignment Alignment { get; set; }
        Spacings Spacings { get; }
        void AddContent(string content);
        void AddContent(string content, Style style);
        void AddContent(string content, Style style, Hyperlink hyperlink);
    }

    internal class TextElement : IText
    {
        internal readonly List<KeyValuePair<string, Style>> parts = new List<KeyValuePair<string, Style>>();
        internal float X, Y;
        public Style Style { get; set; }
        public TextAlignment Alignment { get; set; }
        public Spacings Spacings { get; } = new Spacings();
        public void AddContent(string content) => parts.Add(new KeyValuePair<string, Style>(content ?? "", null));
        public void AddContent(string content, Style style) => parts.Add(new KeyValuePair<string, Style>(content ?? "", style));
        /// <summary>
        /// The hyperlink is dropped and only the text is added, so the PDF from this stub has no
        /// clickable link, unlike the library.
        /// </summary>
        public void AddContent(string content, Style style, Hyperlink hyperlink) => AddContent(content, style);
    }
}

namespace Siberix.Report.Grid
{
    public interface IGrid
    {
        Width Width { get; set; }
        Borders Borders { get; set; }
        Paddings Paddings { get; set; }
        Spacings Spacings { get; set; }
        Background Background { get; set; }
        /// <summary>Keeps the grid on one page where it fits.</summary>
        bool KeepSolid { get; set; }
        IColumn AddColumn();
        IRow AddRow();
        IHeader AddHeader();
    }

    public interface IColumn
    {
        Width Width { get; set; }
        Spacings Spacings { get; set; }
    }

    /// <summary>Rows of a grid repeated at the top of each page when Repeat is set.</summary>
    public interface IHeader
    {
        bool Repeat { get; set; }
        IRow AddRow();
    }

    public interface IRow
    {
        Height Height { get; set; }
        Spacings Spacings { get; set; }
        /// <summary>Keeps the row on the page of the next one.</summary>
        bool KeepWithNext { get; set; }
        ICell AddCell();
    }

    public interface ICell
    {
        int ColSpan { get; set; }
        int RowSpan { get; set; }
        Borders Borders { get; set; }
        Paddings Paddings { get; set; }
        Background Background { get; set; }
        Alignment Alignment { get; set; }
        IText AddText();
        IGrid AddGrid();
        IImage AddImage(Siberix.Graphics.Image image);
    }

    internal class GridElement : IGrid
    {
        internal readonly List<ColumnElement> columns = new List<ColumnElement>();
        internal readonly List<RowElement> headerRows = new List<RowElement>();
        internal readonly List<RowElement> rows = new List<RowElement>();
        internal float X, Y;
        public Width Width { get; set; }
        public Borders Borders { get; set; } = new Borders();
        public Paddings Paddings { get; set; } = new Paddings();
        public Spacings Spacings { get; set; } = new Spacings();
        public Background Background { get; set; } = new Background();
        public bool KeepSolid { get; set; }
        public IColumn AddColumn() { var c = new ColumnElement(); columns.Add(c); return c; }
        public IRow AddRow() { var r = new RowElement(); rows.Add(r); return r; }
        public IHeader AddHeader() => new GridHeaderElement(this);
    }

    internal class GridHeaderElement : IHeader
    {
        private readonly GridElement grid;
        internal GridHeaderElement(GridElement grid) { this.grid = grid; }
        public bool Repeat { get; set; }
        public IRow AddRow() { var r = new RowElement(); grid.headerRows.Add(r); return r; }
    }

    internal class ColumnElement : IColumn
    {
        public Width Width { get; set; }
        public Spacings Spacings { get; set; } = new Spacings();
    }

    internal class RowElement : IRow
    {
        internal readonly List<CellElement> cells = new List<CellElement>();
        public Height Height { get; set; }
        public Spacings Spacings { get; set; } = new Spacings();
        public bool KeepWithNext { get; set; }
        public ICell AddCell() { var c = new CellElement(); cells.Add(c); return c; }
    }

    internal class CellElement : ICell
    {
        internal readonly List<object> items = new List<object>();
        public int ColSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public Borders Borders { get; set; }
        public Paddings Paddings { get; set; } = new Paddings();
        public Background Background { get; set; } = new Background();
        public Alignment Alignment { get; set; } = new Alignment();
        public IText AddText() { var t = new TextElement(); items.Add(t); return t; }
        public IGrid AddGrid() { var g = new GridElement(); items.Add(g); return g; }
        public IImage AddImage(Siberix.Graphics.Image image) { var i = new ImageElement { Image = image }; items.Add(i); return i; }
    }
}

// Namespaces that the report code imports without using a type from them.
namespace Siberix.Report.Paragraph { internal static class Namespace { } }
namespace Siberix.Report.Document { internal static class Namespace { } }
namespace Siberix.Report.Barcode { internal static class Namespace { } }
namespace Siberix.Report.Image { internal static class Namespace { } }
namespace Siberix.Report.Html { internal static class Namespace { } }
namespace Siberix.Report.Charts { internal static class Namespace { } }
namespace Siberix.Report.XR { internal static class Namespace { } }
namespace Siberix.Graphics.Images { internal static class Namespace { } }
