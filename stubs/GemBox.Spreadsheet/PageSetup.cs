// Stand-in for GemBox.Spreadsheet (not served): print setup, headers and footers, page breaks,
// print titles and pictures of a worksheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace GemBox.Spreadsheet
{
    /// <summary>Page layout; margins and page sizes are in inches.</summary>
    public class ExcelPrintOptions
    {
        public bool Portrait { get; set; } = true;
        public PaperType PaperType { get; set; } = PaperType.A4;
        public double TopMargin { get; set; } = 0.75;
        public double BottomMargin { get; set; } = 0.75;
        public double LeftMargin { get; set; } = 0.7;
        public double RightMargin { get; set; } = 0.7;
        public double HeaderMargin { get; set; } = 0.3;
        public double FooterMargin { get; set; } = 0.3;
        public int FitWorksheetWidthToPages { get; set; }
        public int FitWorksheetHeightToPages { get; set; }
        public bool PrintGridlines { get; set; }
        public bool HorizontalCentered { get; set; }
        public bool VerticalCentered { get; set; }
        public int AutomaticPageBreakScalingFactor { get; set; } = 100;

        private double ShortSide => PaperType == PaperType.Letter ? 8.5 : PaperType == PaperType.A3 ? 11.69 : PaperType == PaperType.A5 ? 5.83 : 8.27;
        private double LongSide => PaperType == PaperType.Letter ? 11 : PaperType == PaperType.A3 ? 16.54 : PaperType == PaperType.A5 ? 8.27 : 11.69;

        /// <summary>Width of the page in the current orientation.</summary>
        public double PageWidth => Portrait ? ShortSide : LongSide;
        public double PageHeight => Portrait ? LongSide : ShortSide;
    }

    public class SheetHeaderFooter
    {
        public HeaderFooterPage FirstPage { get; set; } = new HeaderFooterPage();
        public HeaderFooterPage DefaultPage { get; set; } = new HeaderFooterPage();
    }

    public class HeaderFooterPage
    {
        public HeaderFooterPageContent Header { get; set; } = new HeaderFooterPageContent();
        public HeaderFooterPageContent Footer { get; set; } = new HeaderFooterPageContent();
    }

    public class HeaderFooterPageContent
    {
        public HeaderFooterSection LeftSection { get; } = new HeaderFooterSection();
        public HeaderFooterSection CenterSection { get; } = new HeaderFooterSection();
        public HeaderFooterSection RightSection { get; } = new HeaderFooterSection();
    }

    /// <summary>One part of a header or footer; its text uses the spreadsheet header codes ("&amp;P", "&amp;N", "&amp;12" for a font size).</summary>
    public class HeaderFooterSection
    {
        public string Content { get; set; } = "";

        /// <summary>Path of a picture shown in the section ("&amp;G" in the content).</summary>
        public string PicturePath { get; private set; }

        public HeaderFooterSection Append(string text)
        {
            Content += text.Replace("&", "&&");
            return this;
        }

        public HeaderFooterSection Append(HeaderFooterFieldType field)
        {
            switch (field)
            {
                case HeaderFooterFieldType.PageNumber: Content += "&P"; break;
                case HeaderFooterFieldType.NumberOfPages: Content += "&N"; break;
                case HeaderFooterFieldType.Date: Content += "&D"; break;
                case HeaderFooterFieldType.Time: Content += "&T"; break;
                case HeaderFooterFieldType.FilePath: Content += "&Z"; break;
                case HeaderFooterFieldType.FileName: Content += "&F"; break;
                case HeaderFooterFieldType.SheetName: Content += "&A"; break;
            }
            return this;
        }

        /// <summary>Adds a picture from a file; a missing file throws, as callers expect.</summary>
        public HeaderFooterSection AppendPicture(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Picture not found.", path);
            PicturePath = path;
            Content += "&G";
            return this;
        }
    }

    public class NamedRangeCollection
    {
        private readonly ExcelWorksheet sheet;
        internal NamedRangeCollection(ExcelWorksheet sheet) { this.sheet = sheet; }

        /// <summary>Repeats <paramref name="rowsCount"/> rows from <paramref name="row"/> at the top of each printed page.</summary>
        public void SetPrintTitles(ExcelRow row, int rowsCount)
        {
            // Titles that start at any row other than the first give no print titles in this stub,
            // and a negative count gives none either, unlike GemBox.Spreadsheet, which repeats the
            // given rows from wherever they start.
            sheet.PrintTitleRows = row.Index == 0 ? Math.Max(rowsCount, 0) : 0;
        }
    }

    public class PageBreakCollection : IEnumerable<int>
    {
        private readonly List<int> breaks = new List<int>();

        public int Count => breaks.Count;

        /// <summary>Breaks the page after the row (or column) with this index.</summary>
        public void Add(int index) { if (!breaks.Contains(index)) breaks.Add(index); }

        public void RemoveAt(int index) => breaks.RemoveAt(index);

        public void Clear() => breaks.Clear();

        public IEnumerator<int> GetEnumerator() => breaks.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExcelPictureCollection : IEnumerable<ExcelPicture>
    {
        private readonly List<ExcelPicture> pictures = new List<ExcelPicture>();

        public int Count => pictures.Count;

        /// <summary>A picture from a file, its top-left corner in the named cell.</summary>
        public ExcelPicture Add(string path, string cellName, double width, double height, LengthUnit unit)
        {
            var picture = new ExcelPicture(File.ReadAllBytes(path), FormatOf(path), cellName, LengthUnitConverter.Convert(width, unit, LengthUnit.Point), LengthUnitConverter.Convert(height, unit, LengthUnit.Point));
            pictures.Add(picture);
            return picture;
        }

        public ExcelPicture Add(Stream stream, ExcelPictureFormat format, AnchorCell from, AnchorCell to)
        {
            var data = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(data);
            var picture = new ExcelPicture(data.ToArray(), format, from, to);
            pictures.Add(picture);
            return picture;
        }

        private static ExcelPictureFormat FormatOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return ExcelPictureFormat.Png;
                case ".jpg": case ".jpeg": return ExcelPictureFormat.Jpeg;
                case ".gif": return ExcelPictureFormat.Gif;
                case ".bmp": return ExcelPictureFormat.Bmp;
                default: return ExcelPictureFormat.None;
            }
        }

        public IEnumerator<ExcelPicture> GetEnumerator() => pictures.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExcelPicture
    {
        internal readonly byte[] data;

        internal ExcelPicture(byte[] data, ExcelPictureFormat format, string cellName, double widthPoints, double heightPoints)
        {
            this.data = data;
            PictureFormat = format;
            var p = CellRange.Position(cellName);
            Position = new AnchorPosition { Row = p.Key, Column = p.Value, WidthPoints = widthPoints, HeightPoints = heightPoints };
        }

        internal ExcelPicture(byte[] data, ExcelPictureFormat format, AnchorCell from, AnchorCell to)
        {
            this.data = data;
            PictureFormat = format;
            Position = new AnchorPosition { From = from, To = to, Row = from.Row.Index, Column = from.Column.Index };
        }

        public ExcelPictureFormat PictureFormat { get; }
        public MemoryStream PictureStream => new MemoryStream(data, false);
        public AnchorPosition Position { get; }
    }

    /// <summary>Where a picture stands: its first cell, an offset in points, and its size.</summary>
    public class AnchorPosition
    {
        internal int Row;
        internal int Column;
        internal double WidthPoints;
        internal double HeightPoints;

        public double Top { get; set; }
        public double Left { get; set; }
        public AnchorCell From { get; internal set; }
        public AnchorCell To { get; internal set; }
    }

    public class AnchorCell
    {
        public AnchorCell(ExcelColumn column, ExcelRow row, double columnOffset, double rowOffset)
        {
            Column = column; Row = row; ColumnOffset = columnOffset; RowOffset = rowOffset;
        }

        public ExcelColumn Column { get; }
        public ExcelRow Row { get; }
        public double ColumnOffset { get; }
        public double RowOffset { get; }
    }
}
