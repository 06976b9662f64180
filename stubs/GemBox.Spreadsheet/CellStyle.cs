// Stand-in for GemBox.Spreadsheet (not served): cell formatting. A style either belongs to one
// cell, row, column or sheet, or stands for a range and then passes every change on to the
// styles of the range's cells. Unset values fall back to the column, row and sheet styles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GemBox.Spreadsheet
{
    /// <summary>The values that one style sets; null means "not set here".</summary>
    internal sealed class StyleValues
    {
        public HorizontalAlignmentStyle? HorizontalAlignment;
        public VerticalAlignmentStyle? VerticalAlignment;
        public bool? WrapText;
        public bool? ShrinkToFit;
        public string NumberFormat;
        public double? FontSize;
        public int? FontWeight;
        public bool? FontItalic;
        public string FontName;
        public SpreadsheetColor? FontColor;
        public SpreadsheetColor? Fill;
        public int? Indent;
        public int? Rotation;
        public bool? IsTextVertical;
        public bool? Locked;
        public bool? FormulaHidden;
        public bool? QuotePrefix;
        public Dictionary<MultipleBorders, KeyValuePair<SpreadsheetColor, LineStyle>> Borders = new Dictionary<MultipleBorders, KeyValuePair<SpreadsheetColor, LineStyle>>();

        public StyleValues Clone()
        {
            var c = (StyleValues)MemberwiseClone();
            c.Borders = new Dictionary<MultipleBorders, KeyValuePair<SpreadsheetColor, LineStyle>>(Borders);
            return c;
        }

        /// <summary>Takes over every value that <paramref name="over"/> sets.</summary>
        public void Overlay(StyleValues over)
        {
            if (over == null) return;
            HorizontalAlignment = over.HorizontalAlignment ?? HorizontalAlignment;
            VerticalAlignment = over.VerticalAlignment ?? VerticalAlignment;
            WrapText = over.WrapText ?? WrapText;
            ShrinkToFit = over.ShrinkToFit ?? ShrinkToFit;
            NumberFormat = over.NumberFormat ?? NumberFormat;
            FontSize = over.FontSize ?? FontSize;
            FontWeight = over.FontWeight ?? FontWeight;
            FontItalic = over.FontItalic ?? FontItalic;
            FontName = over.FontName ?? FontName;
            FontColor = over.FontColor ?? FontColor;
            Fill = over.Fill ?? Fill;
            Indent = over.Indent ?? Indent;
            Rotation = over.Rotation ?? Rotation;
            IsTextVertical = over.IsTextVertical ?? IsTextVertical;
            Locked = over.Locked ?? Locked;
            FormulaHidden = over.FormulaHidden ?? FormulaHidden;
            QuotePrefix = over.QuotePrefix ?? QuotePrefix;
            foreach (var b in over.Borders) Borders[b.Key] = b.Value;
        }
    }

    public class CellStyle
    {
        internal StyleValues values = new StyleValues();
        // For a range: the styles that a change goes to (null for a style of its own).
        private readonly Func<IEnumerable<CellStyle>> targets;
        // For a range: the range itself (its inside borders need the cells' positions).
        internal readonly CellRange range;

        public CellStyle() { }

        internal CellStyle(Func<IEnumerable<CellStyle>> targets, CellRange range) { this.targets = targets; this.range = range; }

        public string Name { get; set; }

        internal void Set(Action<StyleValues> change)
        {
            if (targets == null) change(values);
            else foreach (var t in targets()) t.Set(change);
        }

        internal T Get<T>(Func<StyleValues, T> read)
        {
            if (targets == null) return read(values);
            var first = targets().FirstOrDefault();
            return first == null ? read(values) : first.Get(read);
        }

        /// <summary>Replaces the values of this style (or of each style of the range) by those of <paramref name="other"/>.</summary>
        internal void CopyFrom(CellStyle other)
        {
            var v = other.Get(x => x.Clone());
            if (targets == null) values = v.Clone();
            else foreach (var t in targets()) t.CopyFrom(other);
        }

        public HorizontalAlignmentStyle HorizontalAlignment
        {
            get => Get(v => v.HorizontalAlignment ?? HorizontalAlignmentStyle.General);
            set => Set(v => v.HorizontalAlignment = value);
        }

        public VerticalAlignmentStyle VerticalAlignment
        {
            get => Get(v => v.VerticalAlignment ?? VerticalAlignmentStyle.Bottom);
            set => Set(v => v.VerticalAlignment = value);
        }

        public bool WrapText { get => Get(v => v.WrapText ?? false); set => Set(v => v.WrapText = value); }

        public bool ShrinkToFit { get => Get(v => v.ShrinkToFit ?? false); set => Set(v => v.ShrinkToFit = value); }

        public string NumberFormat { get => Get(v => v.NumberFormat ?? ""); set => Set(v => v.NumberFormat = value); }

        public int Indent { get => Get(v => v.Indent ?? 0); set => Set(v => v.Indent = value); }

        /// <summary>Text rotation in degrees (-90 to 90).</summary>
        public int Rotation { get => Get(v => v.Rotation ?? 0); set => Set(v => v.Rotation = value); }

        public bool IsTextVertical { get => Get(v => v.IsTextVertical ?? false); set => Set(v => v.IsTextVertical = value); }

        public bool Locked { get => Get(v => v.Locked ?? true); set => Set(v => v.Locked = value); }

        public bool FormulaHidden { get => Get(v => v.FormulaHidden ?? false); set => Set(v => v.FormulaHidden = value); }

        public bool QuotePrefix { get => Get(v => v.QuotePrefix ?? false); set => Set(v => v.QuotePrefix = value); }

        /// <summary>Setting it takes over the font values of another style.</summary>
        public ExcelFont Font
        {
            get => new ExcelFont(this);
            set { var from = value.Values; Set(v => { v.FontSize = from.FontSize; v.FontWeight = from.FontWeight; v.FontItalic = from.FontItalic; v.FontName = from.FontName; v.FontColor = from.FontColor; }); }
        }

        /// <summary>Setting it takes over the borders of another style.</summary>
        public CellBorders Borders
        {
            get => new CellBorders(this);
            set { var from = value.Values; Set(v => v.Borders = new Dictionary<MultipleBorders, KeyValuePair<SpreadsheetColor, LineStyle>>(from.Borders)); }
        }

        /// <summary>Setting it takes over the fill of another style.</summary>
        public CellFill FillPattern
        {
            get => new CellFill(this);
            set { var from = value.Values; Set(v => v.Fill = from.Fill); }
        }
    }

    /// <summary>A named style of the workbook's style collection.</summary>
    public class Style : CellStyle
    {
        public Style() { }
        internal Style(string name) { Name = name; }
    }

    public class ExcelFont
    {
        /// <summary>Font weights: 400 normal, 700 bold.</summary>
        public const int NormalWeight = 400;
        public const int BoldWeight = 700;

        private readonly CellStyle style;
        internal ExcelFont(CellStyle style) { this.style = style; }
        internal StyleValues Values => style.Get(v => v.Clone());

        /// <summary>Size in twentieths of a point (200 = 10 pt).</summary>
        public double Size { get => style.Get(v => v.FontSize ?? 220); set => style.Set(v => v.FontSize = value); }
        public int Weight { get => style.Get(v => v.FontWeight ?? NormalWeight); set => style.Set(v => v.FontWeight = value); }
        public bool Italic { get => style.Get(v => v.FontItalic ?? false); set => style.Set(v => v.FontItalic = value); }
        public string Name { get => style.Get(v => v.FontName ?? "Calibri"); set => style.Set(v => v.FontName = value); }
        public SpreadsheetColor Color { get => style.Get(v => v.FontColor ?? SpreadsheetColor.FromArgb(0)); set => style.Set(v => v.FontColor = value); }
    }

    public class CellBorders
    {
        private readonly CellStyle style;
        internal CellBorders(CellStyle style) { this.style = style; }
        internal StyleValues Values => style.Get(v => v.Clone());

        /// <summary>Sets each of the named sides of every cell; LineStyle.None removes them. The
        /// inside borders of a range go between its rows or columns.</summary>
        public void SetBorders(MultipleBorders borders, SpreadsheetColor color, LineStyle lineStyle)
        {
            var range = style.range;
            if (range != null && (borders & MultipleBorders.Inside) != 0)
            {
                var line = new KeyValuePair<SpreadsheetColor, LineStyle>(color, lineStyle);
                for (int r = range.FirstRowIndex; r <= range.LastRowIndex; r++)
                    for (int c = range.FirstColumnIndex; c <= range.LastColumnIndex; c++)
                    {
                        var cell = range.Parent.Cell(r, c).style.values;
                        if ((borders & MultipleBorders.InsideHorizontal) != 0 && r < range.LastRowIndex) cell.Borders[MultipleBorders.Bottom] = line;
                        if ((borders & MultipleBorders.InsideHorizontal) != 0 && r > range.FirstRowIndex) cell.Borders[MultipleBorders.Top] = line;
                        if ((borders & MultipleBorders.InsideVertical) != 0 && c < range.LastColumnIndex) cell.Borders[MultipleBorders.Right] = line;
                        if ((borders & MultipleBorders.InsideVertical) != 0 && c > range.FirstColumnIndex) cell.Borders[MultipleBorders.Left] = line;
                    }
            }
            style.Set(v =>
            {
                foreach (MultipleBorders side in new[] { MultipleBorders.Top, MultipleBorders.Bottom, MultipleBorders.Left, MultipleBorders.Right, MultipleBorders.DiagonalUp, MultipleBorders.DiagonalDown })
                {
                    if ((borders & side) == 0) continue;
                    v.Borders[side] = new KeyValuePair<SpreadsheetColor, LineStyle>(color, lineStyle);
                }
            });
        }
    }

    public class CellFill
    {
        private readonly CellStyle style;
        internal CellFill(CellStyle style) { this.style = style; }
        internal StyleValues Values => style.Get(v => v.Clone());

        public void SetSolid(SpreadsheetColor color) => style.Set(v => v.Fill = color);
    }
}
