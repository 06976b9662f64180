// Stand-in for GemBox.Spreadsheet (not served): the enumerations and constants Back end uses.
using System;

namespace GemBox.Spreadsheet
{
    /// <summary>Sides of a cell; combinations select several borders at once.</summary>
    [Flags]
    public enum MultipleBorders
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        DiagonalUp = 16,
        DiagonalDown = 32,
        /// <summary>Between the rows of a range.</summary>
        InsideHorizontal = 64,
        /// <summary>Between the columns of a range.</summary>
        InsideVertical = 128,
        Inside = InsideHorizontal | InsideVertical,
        Horizontal = Top | Bottom,
        Vertical = Left | Right,
        Outside = Top | Bottom | Left | Right,
        All = Outside | DiagonalUp | DiagonalDown
    }

    public enum LineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair, MediumDashed, DashDot, MediumDashDot, DashDotDot, MediumDashDotDot, SlantedDashDot }

    public enum HorizontalAlignmentStyle { General, Left, Center, Right, Fill, Justify, CenterAcrossSelection, Distributed }

    public enum VerticalAlignmentStyle { Top, Center, Bottom, Justify, Distributed }

    /// <summary>Units for widths, heights and distances.</summary>
    public enum LengthUnit { Point, Pixel, Inch, Centimeter, Millimeter, Twip, Emu, ZeroCharacterWidth, ZeroCharacterWidth256thPart }

    public enum BuiltInDocumentProperties { Title, Subject, Author, Keywords, Comments, Template, LastAuthor, RevisionNumber, Application, Category, Manager, Company }

    public enum HeaderFooterFieldType { PageNumber, NumberOfPages, Date, Time, FilePath, FileName, SheetName, PageNumberField = PageNumber, TotalPagesCountField = NumberOfPages, PageCount = NumberOfPages }

    public enum PaperType { Letter = 1, A3 = 8, A4 = 9, A5 = 11 }

    public enum SelectionType { ActiveSheet, EntireFile }

    public enum HtmlType { Html, HtmlFragment, Simple }

    public enum CellValueType { Null, Int, Double, Decimal, Bool, DateTime, String, Error }

    [Flags]
    public enum ClearOptions { Content = 1, Format = 2, All = Content | Format }

    public enum CsvQuoteMode { QuoteAll, SmartQuote, QuoteNone }

    public enum ColorName
    {
        Black, White, Red, Green, Blue, Yellow, Silver, Gray, DarkGray, DimGray, LightGray, DarkBlue, BlueViolet,
        Orange, DarkRed, DarkGreen, LightGreen, LightBlue
    }

    public enum ExcelPictureFormat { None, Png, Jpeg, Gif, Bmp }

    /// <summary>Converts lengths between the units of <see cref="LengthUnit"/> (96 pixels and 72 points an inch,
    /// a zero-character width of 7 pixels as in the default 11 pt font).</summary>
    public static class LengthUnitConverter
    {
        public static double Convert(double value, LengthUnit fromUnit, LengthUnit toUnit)
        {
            return value * PointsPer(fromUnit) / PointsPer(toUnit);
        }

        private static double PointsPer(LengthUnit unit)
        {
            switch (unit)
            {
                case LengthUnit.Point: return 1;
                case LengthUnit.Pixel: return 0.75;
                case LengthUnit.Inch: return 72;
                case LengthUnit.Centimeter: return 72 / 2.54;
                case LengthUnit.Millimeter: return 72 / 25.4;
                case LengthUnit.Twip: return 1.0 / 20;
                case LengthUnit.Emu: return 1.0 / 12700;
                case LengthUnit.ZeroCharacterWidth: return 7 * 0.75;
                case LengthUnit.ZeroCharacterWidth256thPart: return 7 * 0.75 / 256;
                default: throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }
    }

    /// <summary>Licence entry point of the library; the stand-in needs no key and keeps none.</summary>
    public static class SpreadsheetInfo
    {
        public static void SetLicense(string licenseKey) { }
    }
}

namespace GemBox.Spreadsheet.Charts
{
    // Callers import this namespace without using a type from it.
    internal static class ChartsNamespace { }
}
