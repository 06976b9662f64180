// Stand-in for GemBox.Spreadsheet (not served): the workbook. It is kept in memory; Save hands
// the writing on to ClosedXML (xlsx), CsvHelper (csv) and MigraDocCore/PdfSharpCore (pdf), and
// Load reads xlsx through ClosedXML and csv through CsvHelper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GemBox.Spreadsheet
{
    public class ExcelFile
    {
        public ExcelFile()
        {
            Worksheets = new ExcelWorksheetCollection(this);
            Styles = new CellStyleCollection();
            DocumentProperties = new DocumentProperties();
        }

        public ExcelWorksheetCollection Worksheets { get; }
        public CellStyleCollection Styles { get; }
        public DocumentProperties DocumentProperties { get; }

        /// <summary>Works out every formula of the workbook (through ClosedXML) and puts the results in the cells' values.</summary>
        public void Calculate() => Writers.Calculate(this);

        public void Save(string path) => Save(path, SaveOptionsFor(path));

        public void Save(string path, SaveOptions options)
        {
            using (var stream = File.Create(path)) Save(stream, options);
        }

        public void Save(Stream stream, SaveOptions options)
        {
            if (options is CsvSaveOptions csv) Writers.WriteCsv(this, stream, csv);
            else if (options is PdfSaveOptions pdf) Writers.WritePdf(this, stream, pdf);
            else if (options is HtmlSaveOptions html) Writers.WriteHtml(this, stream, html);
            else Writers.WriteXlsx(this, stream);
        }

        /// <summary>
        /// Only the csv, pdf, html, htm and xlsx extensions are mapped, and any other extension
        /// throws here, xls and ods included. GemBox also writes those formats.
        /// </summary>
        private static SaveOptions SaveOptionsFor(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".csv": return new CsvSaveOptions(',');
                case ".pdf": return new PdfSaveOptions();
                case ".html":
                case ".htm": return new HtmlSaveOptions();
                case ".xlsx": return new XlsxSaveOptions();
                default: throw new NotSupportedException("Files of type '" + Path.GetExtension(path) + "' are not written.");
            }
        }

        /// <summary>
        /// Every extension except .csv is read as xlsx here. GemBox chooses the reader by the
        /// extension and also reads xls and ods.
        /// </summary>
        public static ExcelFile Load(string path)
        {
            using (var stream = File.OpenRead(path))
                return Load(stream, Path.GetExtension(path).Equals(".csv", StringComparison.OrdinalIgnoreCase) ? (LoadOptions)new CsvLoadOptions() : new XlsxLoadOptions());
        }

        public static ExcelFile Load(string path, LoadOptions options)
        {
            using (var stream = File.OpenRead(path)) return Load(stream, options);
        }

        public static ExcelFile Load(Stream stream) => Load(stream, new XlsxLoadOptions());

        public static ExcelFile Load(Stream stream, LoadOptions options)
        {
            if (options is CsvLoadOptions csv) return Readers.ReadCsv(stream, csv);
            if (options is XlsxLoadOptions) return Readers.ReadXlsx(stream);
            // XlsLoadOptions and OdsLoadOptions end up here and throw. GemBox reads both of those
            // formats.
            throw new NotSupportedException(options.GetType().Name + ": only xlsx and csv files are read.");
        }
    }

    public class DocumentProperties
    {
        public IDictionary<BuiltInDocumentProperties, string> BuiltIn { get; } = new Dictionary<BuiltInDocumentProperties, string>();
        public IDictionary<string, object> Custom { get; } = new Dictionary<string, object>();
    }

    public class ExcelWorksheetCollection : IEnumerable<ExcelWorksheet>
    {
        private readonly ExcelFile parent;
        private readonly List<ExcelWorksheet> sheets = new List<ExcelWorksheet>();

        internal ExcelWorksheetCollection(ExcelFile parent) { this.parent = parent; }

        public int Count => sheets.Count;
        public ExcelWorksheet this[int index] => sheets[index];
        public ExcelWorksheet this[string name] => sheets.FirstOrDefault(s => s.Name == name);
        /// <summary>
        /// This is always the first sheet and cannot be set. In GemBox, the active worksheet can be
        /// set.
        /// </summary>
        public ExcelWorksheet ActiveWorksheet { get => sheets.FirstOrDefault(); }

        public ExcelWorksheet Add(string name)
        {
            var sheet = new ExcelWorksheet(parent, name);
            sheets.Add(sheet);
            return sheet;
        }

        public bool Contains(string name) => sheets.Any(s => s.Name == name);

        public void Remove(int index) => sheets.RemoveAt(index);

        public IEnumerator<ExcelWorksheet> GetEnumerator() => sheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CellStyleCollection : IEnumerable<Style>
    {
        private readonly Dictionary<string, Style> styles = new Dictionary<string, Style>();

        internal CellStyleCollection() { styles["Normal"] = new Style("Normal"); }

        /// <summary>The workbook's default style: what a cell shows where nothing else is set.</summary>
        public Style Normal => styles["Normal"];

        public Style this[string name] => styles[name];

        public Style Add(string name)
        {
            var style = new Style(name);
            styles[name] = style;
            return style;
        }

        public bool Contains(string name) => styles.ContainsKey(name);

        public IEnumerator<Style> GetEnumerator() => styles.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SaveOptions { }

    public class XlsxSaveOptions : SaveOptions { }

    public class CsvSaveOptions : SaveOptions
    {
        public CsvSaveOptions(char separator) { Separator = separator; }
        public char Separator { get; set; }
        public System.Text.Encoding Encoding { get; set; } = new System.Text.UTF8Encoding(false);
        public CsvQuoteMode QuoteMode { get; set; } = CsvQuoteMode.SmartQuote;
    }

    public class PdfSaveOptions : SaveOptions
    {
        public SelectionType SelectionType { get; set; } = SelectionType.ActiveSheet;
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public HtmlType HtmlType { get; set; } = HtmlType.Html;
        public SelectionType SelectionType { get; set; } = SelectionType.ActiveSheet;
        public System.Text.Encoding Encoding { get; set; } = new System.Text.UTF8Encoding(false);
        /// <summary>Each cell carries its address (A1, B2, ...) as its id.</summary>
        public bool WriteCellAddress { get; set; }
    }

    public abstract class LoadOptions { }

    public class XlsxLoadOptions : LoadOptions
    {
        public bool PreserveUnsupportedFeatures { get; set; }
    }

    public class XlsLoadOptions : LoadOptions
    {
        public bool PreserveUnsupportedFeatures { get; set; }
    }

    public class OdsLoadOptions : LoadOptions
    {
        public bool PreserveUnsupportedFeatures { get; set; }
    }

    public class CsvLoadOptions : LoadOptions
    {
        public char Separator { get; set; } = ',';
    }

    public class CopyOptions
    {
        /// <summary>Empty source cells leave the destination cells as they are.</summary>
        public bool SkipBlanks { get; set; }
    }
}
