// Stand-in for GemBox.Spreadsheet (not served): a worksheet with its cells, rows, columns and
// ranges, kept in memory until the workbook is saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GemBox.Spreadsheet
{
    public class ExcelWorksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        internal readonly SortedDictionary<long, ExcelCell> cells = new SortedDictionary<long, ExcelCell>();
        internal readonly Dictionary<int, ExcelRow> rows = new Dictionary<int, ExcelRow>();
        internal readonly Dictionary<int, ExcelColumn> columns = new Dictionary<int, ExcelColumn>();
        internal readonly List<CellRange> merged = new List<CellRange>();
        internal readonly CellStyle sheetStyle = new CellStyle();

        internal ExcelWorksheet(ExcelFile parent, string name)
        {
            Parent = parent;
            Name = name;
            Rows = new ExcelRowCollection(this);
            Columns = new ExcelColumnCollection(this);
            Cells = new CellRange(this, 0, 0, MaxRows - 1, MaxColumns - 1);
        }

        public string Name { get; set; }
        public ExcelFile Parent { get; }
        public CellRange Cells { get; }
        public ExcelRowCollection Rows { get; }
        public ExcelColumnCollection Columns { get; }
        public ExcelPrintOptions PrintOptions { get; } = new ExcelPrintOptions();
        public SheetHeaderFooter HeadersFooters { get; } = new SheetHeaderFooter();
        public NamedRangeCollection NamedRanges => new NamedRangeCollection(this);
        public PageBreakCollection HorizontalPageBreaks { get; } = new PageBreakCollection();
        public PageBreakCollection VerticalPageBreaks { get; } = new PageBreakCollection();
        public ExcelPictureCollection Pictures { get; } = new ExcelPictureCollection();
        /// <summary>Height in points of the rows that set none (not positive: from the contents).</summary>
        public double DefaultRowHeight { get; set; } = -1;

        /// <summary>Works out the formulas' values (of the whole workbook, as the formulas may refer to other sheets).</summary>
        public void Calculate() => Writers.Calculate(Parent);

        /// <summary>Rows repeated at the top of each printed page (set through NamedRanges.SetPrintTitles).</summary>
        internal int PrintTitleRows;

        internal static long Key(int row, int column) => (long)row * MaxColumns + column;

        internal ExcelCell Cell(int row, int column)
        {
            if (row < 0 || row >= MaxRows || column < 0 || column >= MaxColumns) throw new ArgumentOutOfRangeException();
            var key = Key(row, column);
            if (!cells.TryGetValue(key, out var cell)) cells[key] = cell = new ExcelCell(this, row, column);
            return cell;
        }

        internal ExcelRow Row(int index)
        {
            if (!rows.TryGetValue(index, out var row)) rows[index] = row = new ExcelRow(this, index);
            return row;
        }

        internal ExcelColumn Column(int index)
        {
            if (!columns.TryGetValue(index, out var column)) columns[index] = column = new ExcelColumn(this, index);
            return column;
        }

        internal int UsedRowCount => Math.Max(cells.Count == 0 ? 0 : cells.Values.Max(c => c.RowIndex) + 1, rows.Count == 0 ? 0 : rows.Keys.Max() + 1);

        internal int UsedColumnCount => Math.Max(cells.Count == 0 ? 0 : cells.Values.Max(c => c.ColumnIndex) + 1, columns.Count == 0 ? 0 : columns.Keys.Max() + 1);

        /// <summary>The number of columns that hold a value or a style, counted from column A.</summary>
        public int CalculateMaxUsedColumns() => cells.Count == 0 ? 0 : cells.Values.Max(c => c.ColumnIndex) + 1;

        /// <summary>The smallest range that holds all used cells (from A1 when <paramref name="fromA1"/> is set).</summary>
        public CellRange GetUsedCellRange(bool fromA1)
        {
            if (cells.Count == 0) return new CellRange(this, 0, 0, 0, 0);
            var used = cells.Values;
            return new CellRange(this, fromA1 ? 0 : used.Min(c => c.RowIndex), fromA1 ? 0 : used.Min(c => c.ColumnIndex), used.Max(c => c.RowIndex), used.Max(c => c.ColumnIndex));
        }

        /// <summary>The style that a cell shows: sheet, column, row and cell values laid over the workbook's Normal style.</summary>
        internal StyleValues EffectiveStyle(int row, int column)
        {
            var v = Parent.Styles.Normal.values.Clone();
            v.Overlay(sheetStyle.values);
            if (columns.TryGetValue(column, out var col)) v.Overlay(col.style.values);
            if (rows.TryGetValue(row, out var r)) v.Overlay(r.style.values);
            if (cells.TryGetValue(Key(row, column), out var cell)) v.Overlay(cell.style.values);
            return v;
        }

        /// <summary>Moves cells, rows and merged regions at or after <paramref name="from"/> by <paramref name="by"/> rows or columns.</summary>
        internal void Shift(bool vertical, int from, int by)
        {
            var moved = cells.Values.ToList();
            cells.Clear();
            foreach (var c in moved)
            {
                int index = vertical ? c.RowIndex : c.ColumnIndex;
                if (by < 0 && index >= from && index < from - by) continue;
                if (index >= from) { if (vertical) c.RowIndex += by; else c.ColumnIndex += by; }
                cells[Key(c.RowIndex, c.ColumnIndex)] = c;
            }
            if (vertical)
            {
                var list = rows.Values.ToList();
                rows.Clear();
                foreach (var r in list)
                {
                    if (by < 0 && r.Index >= from && r.Index < from - by) continue;
                    if (r.Index >= from) r.Index += by;
                    rows[r.Index] = r;
                }
            }
            else
            {
                var list = columns.Values.ToList();
                columns.Clear();
                foreach (var c in list)
                {
                    if (by < 0 && c.Index >= from && c.Index < from - by) continue;
                    if (c.Index >= from) c.Index += by;
                    columns[c.Index] = c;
                }
            }
            merged.RemoveAll(m => (vertical ? m.FirstRowIndex : m.FirstColumnIndex) >= from && by < 0 && (vertical ? m.FirstRowIndex : m.FirstColumnIndex) < from - by);
            foreach (var m in merged)
            {
                if (vertical && m.FirstRowIndex >= from) { m.FirstRowIndex += by; m.LastRowIndex += by; }
                if (!vertical && m.FirstColumnIndex >= from) { m.FirstColumnIndex += by; m.LastColumnIndex += by; }
            }
        }
    }

    public class ExcelCell
    {
        private readonly ExcelWorksheet sheet;
        internal CellStyle style = new CellStyle();

        internal ExcelCell(ExcelWorksheet sheet, int row, int column)
        {
            this.sheet = sheet;
            RowIndex = row;
            ColumnIndex = column;
        }

        internal int RowIndex;
        internal int ColumnIndex;
        // Parts of the text with a font of their own (see GetCharacters).
        internal readonly List<KeyValuePair<int, FormattedCharacterRange>> runs = new List<KeyValuePair<int, FormattedCharacterRange>>();

        internal ExcelWorksheet Sheet => sheet;
        public ExcelRow Row => sheet.Row(RowIndex);
        public ExcelColumn Column => sheet.Column(ColumnIndex);

        /// <summary>A formula such as "=SUM(A1:A3)"; ExcelFile.Calculate puts its result in Value.</summary>
        public string Formula { get; set; }
        public ExcelComment Comment { get; set; }
        public SpreadsheetHyperlink Hyperlink { get; set; }

        /// <summary>The merged region that holds this cell, or null.</summary>
        public CellRange MergedRange => sheet.merged.FirstOrDefault(m => m.FirstRowIndex <= RowIndex && RowIndex <= m.LastRowIndex && m.FirstColumnIndex <= ColumnIndex && ColumnIndex <= m.LastColumnIndex);

        public static implicit operator CellRange(ExcelCell cell) => new CellRange(cell.sheet, cell.RowIndex, cell.ColumnIndex, cell.RowIndex, cell.ColumnIndex);

        /// <summary>Replaces text in a text value.</summary>
        public void ReplaceText(string oldText, string newText)
        {
            if (Value is string s) Value = s.Replace(oldText, newText);
        }

        /// <summary>Characters of the text that get a font of their own.</summary>
        public FormattedCharacterRange GetCharacters(int start, int length)
        {
            var range = new FormattedCharacterRange(start, length);
            runs.Add(new KeyValuePair<int, FormattedCharacterRange>(start, range));
            return range;
        }

        public object Value { get; set; }

        public CellStyle Style { get => style; set => style.CopyFrom(value); }

        /// <summary>The cell's address, e.g. "B3".</summary>
        public string Name => CellRange.ColumnName(ColumnIndex) + (RowIndex + 1);

        public string StringValue => Value == null ? "" : Convert.ToString(Value, System.Globalization.CultureInfo.CurrentCulture);

        public CellValueType ValueType
        {
            get
            {
                switch (Value)
                {
                    case null: return CellValueType.Null;
                    case string _: return CellValueType.String;
                    case bool _: return CellValueType.Bool;
                    case int _: case long _: case short _: case byte _: return CellValueType.Int;
                    case decimal _: return CellValueType.Decimal;
                    case double _: case float _: return CellValueType.Double;
                    case DateTime _: return CellValueType.DateTime;
                    default: return CellValueType.String;
                }
            }
        }

        public void Clear() => Clear(ClearOptions.All);

        public void Clear(ClearOptions options)
        {
            if ((options & ClearOptions.Content) != 0) { Value = null; Formula = null; runs.Clear(); }
            if ((options & ClearOptions.Format) != 0) style = new CellStyle();
        }
    }

    public class ExcelRow
    {
        private readonly ExcelWorksheet sheet;
        internal CellStyle style = new CellStyle();

        internal ExcelRow(ExcelWorksheet sheet, int index) { this.sheet = sheet; Index = index; }

        public int Index { get; internal set; }
        public CellRange Cells => new CellRange(sheet, Index, 0, Index, ExcelWorksheet.MaxColumns - 1);
        public CellStyle Style { get => style; set => style.CopyFrom(value); }
        public bool Hidden { get; set; }
        public bool Collapsed { get; set; }
        public int OutlineLevel { get; set; }

        /// <summary>Height in twentieths of a point (-1: from the contents).</summary>
        public int Height { get; set; } = -1;

        public void SetHeight(double height, LengthUnit unit) => Height = (int)Math.Round(LengthUnitConverter.Convert(height, unit, LengthUnit.Twip));

        /// <summary>Lets the writers size the row from its contents.</summary>
        public void AutoFit() => Height = -1;
    }

    public class ExcelColumn
    {
        private readonly ExcelWorksheet sheet;
        internal CellStyle style = new CellStyle();

        internal ExcelColumn(ExcelWorksheet sheet, int index) { this.sheet = sheet; Index = index; }

        public int Index { get; internal set; }
        public CellRange Cells => new CellRange(sheet, 0, Index, ExcelWorksheet.MaxRows - 1, Index);
        public CellStyle Style { get => style; set => style.CopyFrom(value); }
        public bool Hidden { get; set; }
        public bool Collapsed { get; set; }
        public int OutlineLevel { get; set; }

        /// <summary>Width in 256ths of the zero-character width (-1: the sheet's default).</summary>
        public int Width { get; set; } = -1;

        public void SetWidth(double width, LengthUnit unit) => Width = (int)Math.Round(LengthUnitConverter.Convert(width, unit, LengthUnit.ZeroCharacterWidth256thPart));

        public double GetWidth(LengthUnit unit) => LengthUnitConverter.Convert(Width < 0 ? 8.43 * 256 : Width, LengthUnit.ZeroCharacterWidth256thPart, unit);

        /// <summary>Sizes the column to its longest text (about one zero-character width a character).</summary>
        public void AutoFit()
        {
            // The width follows only the number of characters in each value's text, using 8 when
            // the column holds no value, adds 1.5 and is capped at 255 characters. For example, a
            // longest value of 10 characters gives (10 + 1.5) × 256 = 2944. GemBox measures the
            // text in its font instead.
            var longest = sheet.cells.Values.Where(c => c.ColumnIndex == Index && c.Value != null).Select(c => c.StringValue.Length).DefaultIfEmpty(8).Max();
            Width = (int)Math.Min(255 * 256, (longest + 1.5) * 256);
        }
    }

    public class ExcelRowCollection : IEnumerable<ExcelRow>
    {
        private readonly ExcelWorksheet sheet;
        internal ExcelRowCollection(ExcelWorksheet sheet) { this.sheet = sheet; }

        public ExcelRow this[int index] => sheet.Row(index);

        /// <summary>Rows up to the last one that holds a cell or was touched.</summary>
        public int Count => sheet.UsedRowCount;

        public void Remove(int index) => Remove(index, 1);
        public void Remove(int index, int count) => sheet.Shift(true, index, -count);
        public void InsertEmpty(int index) => InsertEmpty(index, 1);
        public void InsertEmpty(int index, int count) => sheet.Shift(true, index, count);

        public IEnumerator<ExcelRow> GetEnumerator()
        {
            int count = Count;
            for (int i = 0; i < count; i++) yield return sheet.Row(i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExcelColumnCollection : IEnumerable<ExcelColumn>
    {
        private readonly ExcelWorksheet sheet;
        internal ExcelColumnCollection(ExcelWorksheet sheet) { this.sheet = sheet; }

        public ExcelColumn this[int index] => sheet.Column(index);
        public int Count => sheet.UsedColumnCount;

        public void Remove(int index) => Remove(index, 1);
        public void Remove(int index, int count) => sheet.Shift(false, index, -count);
        public void InsertEmpty(int index) => InsertEmpty(index, 1);
        public void InsertEmpty(int index, int count) => sheet.Shift(false, index, count);

        public IEnumerator<ExcelColumn> GetEnumerator()
        {
            int count = Count;
            for (int i = 0; i < count; i++) yield return sheet.Column(i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ExcelComment
    {
        public string Text { get; set; }
    }

    public class SpreadsheetHyperlink
    {
        /// <summary>An address such as "https://…" or a cell such as "Sheet1!A1".</summary>
        public string Location { get; set; }
        public bool IsExternal { get; set; }
    }

    /// <summary>Part of a cell's text with a font of its own.</summary>
    public class FormattedCharacterRange
    {
        internal readonly CellStyle style = new CellStyle();

        internal FormattedCharacterRange(int start, int length) { Start = start; Length = length; }

        internal int Start;
        internal int Length;

        public ExcelFont Font => style.Font;
    }

    /// <summary>A rectangle of cells; indexes of the indexer are relative to its first cell.</summary>
    public class CellRange : IEnumerable<ExcelCell>
    {
        private readonly ExcelWorksheet sheet;

        internal CellRange(ExcelWorksheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            this.sheet = sheet;
            FirstRowIndex = firstRow; FirstColumnIndex = firstColumn; LastRowIndex = lastRow; LastColumnIndex = lastColumn;
        }

        public int FirstRowIndex { get; internal set; }
        public int FirstColumnIndex { get; internal set; }
        public int LastRowIndex { get; internal set; }
        public int LastColumnIndex { get; internal set; }
        public int Width => LastColumnIndex - FirstColumnIndex + 1;
        public int Height => LastRowIndex - FirstRowIndex + 1;
        public ExcelWorksheet Parent => sheet;
        /// <summary>The address of the range, e.g. "A1:C4" (one cell: "A1").</summary>
        public string Name => Width == 1 && Height == 1 ? StartPosition : StartPosition + ":" + EndPosition;

        /// <summary>The address of a cell, e.g. (2, 1) → "B3".</summary>
        public static string RowColumnToPosition(int row, int column) => ColumnName(column) + (row + 1);

        public string StartPosition => CellRange.ColumnName(FirstColumnIndex) + (FirstRowIndex + 1);
        public string EndPosition => CellRange.ColumnName(LastColumnIndex) + (LastRowIndex + 1);

        public ExcelCell this[int relativeRow, int relativeColumn] => sheet.Cell(FirstRowIndex + relativeRow, FirstColumnIndex + relativeColumn);

        /// <summary>For a one-row or one-column range: the n-th cell along it.</summary>
        public ExcelCell this[int index] => Height == 1 ? this[0, index] : this[index, 0];

        /// <summary>A cell by its address, e.g. "B3".</summary>
        public ExcelCell this[string name] { get { var p = Position(name); return sheet.Cell(p.Key, p.Value); } }

        private bool WholeSheet => FirstRowIndex == 0 && FirstColumnIndex == 0 && LastRowIndex == ExcelWorksheet.MaxRows - 1 && LastColumnIndex == ExcelWorksheet.MaxColumns - 1;
        private bool WholeRows => FirstColumnIndex == 0 && LastColumnIndex == ExcelWorksheet.MaxColumns - 1;
        private bool WholeColumns => FirstRowIndex == 0 && LastRowIndex == ExcelWorksheet.MaxRows - 1;

        /// <summary>The styles that a change of the range's style goes to: the sheet's, the rows',
        /// the columns' or the cells' own.</summary>
        private IEnumerable<CellStyle> StyleTargets()
        {
            if (WholeSheet) return new[] { sheet.sheetStyle };
            if (WholeRows) return Enumerable.Range(FirstRowIndex, Height).Select(r => sheet.Row(r).style)
                .Concat(sheet.cells.Values.Where(c => c.RowIndex >= FirstRowIndex && c.RowIndex <= LastRowIndex).Select(c => c.style)).ToList();
            if (WholeColumns) return Enumerable.Range(FirstColumnIndex, Width).Select(c => sheet.Column(c).style)
                .Concat(sheet.cells.Values.Where(c => c.ColumnIndex >= FirstColumnIndex && c.ColumnIndex <= LastColumnIndex).Select(c => c.style)).ToList();
            return AllCells().Select(c => c.style).ToList();
        }

        private IEnumerable<ExcelCell> AllCells()
        {
            for (int r = FirstRowIndex; r <= LastRowIndex; r++)
                for (int c = FirstColumnIndex; c <= LastColumnIndex; c++)
                    yield return sheet.Cell(r, c);
        }

        public CellStyle Style
        {
            get => new CellStyle(StyleTargets, this);
            set => new CellStyle(StyleTargets, this).CopyFrom(value);
        }

        /// <summary>The first cell's value; setting it writes the first cell of a merged range, else every cell.</summary>
        public object Value
        {
            get => this[0, 0].Value;
            set
            {
                if (Merged || WholeRows || WholeColumns) this[0, 0].Value = value;
                else foreach (var c in AllCells()) c.Value = value;
            }
        }

        public bool Merged
        {
            get => sheet.merged.Any(m => m.FirstRowIndex == FirstRowIndex && m.FirstColumnIndex == FirstColumnIndex && m.LastRowIndex == LastRowIndex && m.LastColumnIndex == LastColumnIndex);
            set
            {
                sheet.merged.RemoveAll(m => m.Overlaps(this));
                if (value && (Width > 1 || Height > 1)) sheet.merged.Add(new CellRange(sheet, FirstRowIndex, FirstColumnIndex, LastRowIndex, LastColumnIndex));
            }
        }

        internal bool Overlaps(CellRange o) => FirstRowIndex <= o.LastRowIndex && o.FirstRowIndex <= LastRowIndex && FirstColumnIndex <= o.LastColumnIndex && o.FirstColumnIndex <= LastColumnIndex;

        public CellRange GetSubrangeAbsolute(int firstRow, int firstColumn, int lastRow, int lastColumn) => new CellRange(sheet, firstRow, firstColumn, lastRow, lastColumn);

        public CellRange GetSubrangeRelative(int relativeRow, int relativeColumn, int width, int height)
            => new CellRange(sheet, FirstRowIndex + relativeRow, FirstColumnIndex + relativeColumn, FirstRowIndex + relativeRow + height - 1, FirstColumnIndex + relativeColumn + width - 1);

        /// <summary>A range between two addresses, e.g. GetSubrange("A1", "C4").</summary>
        public CellRange GetSubrange(string firstCell, string lastCell)
        {
            var a = Position(firstCell); var b = Position(lastCell);
            return new CellRange(sheet, a.Key, a.Value, b.Key, b.Value);
        }

        /// <summary>A range by its address, e.g. "A1:C4" or "B2".</summary>
        public CellRange GetSubrange(string name)
        {
            var parts = name.Split(':');
            return GetSubrange(parts[0], parts[parts.Length - 1]);
        }

        /// <summary>Characters of the first cell's text that get a font of their own.</summary>
        public FormattedCharacterRange GetCharacters(int start, int length) => this[0, 0].GetCharacters(start, length);

        /// <summary>Finds the first used cell (row by row) whose text holds <paramref name="text"/>.</summary>
        public bool FindText(string text, bool matchCase, bool matchEntireCellContents, out int row, out int column)
        {
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            foreach (var c in this)
            {
                if (c.Value == null) continue;
                var s = c.StringValue;
                if (matchEntireCellContents ? string.Equals(s, text, comparison) : s.IndexOf(text, comparison) >= 0)
                {
                    row = c.RowIndex; column = c.ColumnIndex;
                    return true;
                }
            }
            row = -1; column = -1;
            return false;
        }

        public bool FindText(string text, out int row, out int column) => FindText(text, true, false, out row, out column);

        public void Clear(ClearOptions options)
        {
            foreach (var c in this.ToList()) c.Clear(options);
            if ((options & ClearOptions.Format) != 0) sheet.merged.RemoveAll(m => m.Overlaps(this));
        }

        public void CopyTo(ExcelWorksheet destination, int row, int column) => CopyTo(destination, row, column, new CopyOptions());

        /// <summary>Copies values, styles and merged regions to <paramref name="destination"/>, with the first cell at (row, column).</summary>
        public void CopyTo(ExcelWorksheet destination, int row, int column, CopyOptions options)
        {
            foreach (var c in this.ToList())
            {
                if (options.SkipBlanks && c.Value == null) continue;
                var target = destination.Cell(row + c.RowIndex - FirstRowIndex, column + c.ColumnIndex - FirstColumnIndex);
                target.Value = c.Value;
                target.Formula = c.Formula;
                target.style.values = c.style.values.Clone();
            }
            if (WholeRows)
                for (int r = FirstRowIndex; r <= LastRowIndex && sheet.rows.ContainsKey(r); r++)
                    destination.Row(row + r - FirstRowIndex).Height = sheet.rows[r].Height;
            foreach (var m in sheet.merged.Where(m => m.Overlaps(this)).ToList())
                destination.Cells.GetSubrangeAbsolute(row + m.FirstRowIndex - FirstRowIndex, column + m.FirstColumnIndex - FirstColumnIndex,
                    row + m.LastRowIndex - FirstRowIndex, column + m.LastColumnIndex - FirstColumnIndex).Merged = true;
        }

        /// <summary>The cells of the range that hold a value or a style, row by row.</summary>
        public IEnumerator<ExcelCell> GetEnumerator()
        {
            var from = ExcelWorksheet.Key(FirstRowIndex, 0);
            var to = ExcelWorksheet.Key(LastRowIndex, ExcelWorksheet.MaxColumns - 1);
            return sheet.cells.Where(kv => kv.Key >= from && kv.Key <= to && kv.Value.ColumnIndex >= FirstColumnIndex && kv.Value.ColumnIndex <= LastColumnIndex)
                .Select(kv => kv.Value).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal static string ColumnName(int column)
        {
            var name = "";
            for (column++; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        /// <summary>"B3" → (row 2, column 1).</summary>
        internal static KeyValuePair<int, int> Position(string name)
        {
            int i = 0, column = 0;
            name = name.Trim().ToUpperInvariant();
            for (; i < name.Length && char.IsLetter(name[i]); i++) column = column * 26 + (name[i] - 'A' + 1);
            return new KeyValuePair<int, int>(int.Parse(name.Substring(i)) - 1, column - 1);
        }
    }
}
