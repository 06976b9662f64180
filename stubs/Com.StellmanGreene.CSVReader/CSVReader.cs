// Stand-in for Com.StellmanGreene.CSVReader (not served): reads comma-separated rows from text
// or a file, handing the parsing (quotes, escaped quotes, line breaks in fields) to the served
// CsvHelper.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace Com.StellmanGreene.CSVReader
{
    public class CSVReader : IDisposable
    {
        private readonly TextReader reader;
        private readonly CsvParser parser;

        public CSVReader(string csvText) : this(new StringReader(csvText ?? "")) { }

        public CSVReader(Stream stream) : this(new StreamReader(stream)) { }

        private CSVReader(TextReader reader)
        {
            this.reader = reader;
            parser = new CsvParser(reader, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = ",", HasHeaderRecord = false, BadDataFound = null });
        }

        /// <summary>The next row's fields (strings), or null at the end of the text.</summary>
        public List<object> ReadRow()
        {
            if (!parser.Read()) return null;
            var row = new List<object>();
            foreach (var field in parser.Record) row.Add(field);
            return row;
        }

        /// <summary>Reads a whole file into a table; with <paramref name="headerRow"/> the first row names the
        /// columns, else they are Column1, Column2, ….</summary>
        public static DataTable ReadCSVFile(string fileName, bool headerRow)
        {
            var table = new DataTable(Path.GetFileNameWithoutExtension(fileName));
            using (var csv = new CSVReader(File.OpenRead(fileName)))
            {
                List<object> row;
                bool first = true;
                while ((row = csv.ReadRow()) != null)
                {
                    if (first && headerRow)
                    {
                        foreach (var name in row) table.Columns.Add(Convert.ToString(name));
                        first = false;
                        continue;
                    }
                    first = false;
                    while (table.Columns.Count < row.Count) table.Columns.Add("Column" + (table.Columns.Count + 1));
                    table.Rows.Add(row.ToArray());
                }
            }
            return table;
        }

        public void Dispose()
        {
            parser.Dispose();
            reader.Dispose();
        }
    }
}
