// Stand-in for GemBox.Spreadsheet (not served): reads xlsx files through ClosedXML and csv
// files through CsvHelper into the in-memory workbook.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Excel.Drawings;
using CsvHelper;
using CsvHelper.Configuration;

namespace GemBox.Spreadsheet
{
    internal static class Readers
    {
        public static ExcelFile ReadXlsx(Stream stream)
        {
            var file = new ExcelFile();
            using (var book = new XLWorkbook(stream))
            {
                foreach (var ws in book.Worksheets)
                {
                    var sheet = file.Worksheets.Add(ws.Name);
                    foreach (var xl in ws.CellsUsed(XLCellsUsedOptions.Contents | XLCellsUsedOptions.NormalFormats))
                    {
                        var cell = sheet.Cell(xl.Address.RowNumber - 1, xl.Address.ColumnNumber - 1);
                        var value = xl.Value;
                        switch (value.Type)
                        {
                            case XLDataType.Text: cell.Value = value.GetText(); break;
                            case XLDataType.Boolean: cell.Value = value.GetBoolean(); break;
                            case XLDataType.DateTime: cell.Value = value.GetDateTime(); break;
                            case XLDataType.TimeSpan: cell.Value = value.GetTimeSpan(); break;
                            case XLDataType.Number:
                                var n = value.GetNumber();
                                cell.Value = n == Math.Floor(n) && Math.Abs(n) < int.MaxValue ? (object)(int)n : n;
                                break;
                        }
                        // Only bold, italic, wrapping and the number format are copied into the
                        // cell style here, while GemBox.Spreadsheet loads the full cell style,
                        // such as font names, sizes, colors, fills and borders.
                        var s = xl.Style;
                        var v = cell.style.values;
                        if (s.Font.Bold) v.FontWeight = ExcelFont.BoldWeight;
                        if (s.Font.Italic) v.FontItalic = true;
                        if (s.Alignment.WrapText) v.WrapText = true;
                        if (s.NumberFormat.Format.Length > 0) v.NumberFormat = s.NumberFormat.Format;
                    }
                    foreach (var column in ws.ColumnsUsed()) sheet.Column(column.ColumnNumber() - 1).Width = (int)(column.Width * 256);
                    foreach (var range in ws.MergedRanges)
                        sheet.Cells.GetSubrangeAbsolute(range.FirstRow().RowNumber() - 1, range.FirstColumn().ColumnNumber() - 1, range.LastRow().RowNumber() - 1, range.LastColumn().ColumnNumber() - 1).Merged = true;
                    foreach (var picture in ws.Pictures)
                    {
                        var from = picture.TopLeftCell;
                        var to = picture.BottomRightCell ?? from;
                        var format = picture.Format == XLPictureFormat.Png ? ExcelPictureFormat.Png : picture.Format == XLPictureFormat.Jpeg ? ExcelPictureFormat.Jpeg
                            : picture.Format == XLPictureFormat.Gif ? ExcelPictureFormat.Gif : picture.Format == XLPictureFormat.Bmp ? ExcelPictureFormat.Bmp : ExcelPictureFormat.None;
                        sheet.Pictures.Add(picture.ImageStream, format,
                            new AnchorCell(sheet.Column(from.Address.ColumnNumber - 1), sheet.Row(from.Address.RowNumber - 1), 0, 0),
                            new AnchorCell(sheet.Column(to.Address.ColumnNumber - 1), sheet.Row(to.Address.RowNumber - 1), 0, 0));
                    }
                }
            }
            return file;
        }

        public static ExcelFile ReadCsv(Stream stream, CsvLoadOptions options)
        {
            var file = new ExcelFile();
            var sheet = file.Worksheets.Add("Sheet1");
            var config = new CsvConfiguration(CultureInfo.CurrentCulture) { Delimiter = options.Separator.ToString(), HasHeaderRecord = false, BadDataFound = null, MissingFieldFound = null };
            using (var reader = new StreamReader(stream))
            using (var csv = new CsvReader(reader, config))
            {
                for (int row = 0; csv.Read(); row++)
                    for (int column = 0; column < csv.Parser.Count; column++)
                    {
                        var text = csv.GetField(column);
                        if (!string.IsNullOrEmpty(text)) sheet.Cell(row, column).Value = text;
                    }
            }
            return file;
        }
    }
}
