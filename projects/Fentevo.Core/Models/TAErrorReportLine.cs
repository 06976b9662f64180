/*
 * Holds one line of a time-attendance error report, serialised as XML attributes. The constructors
 * take the row counter by reference and advance it, so successive lines get successive rows.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Models
{
    [XmlRoot()]
    public class TAErrorReportLine
    {
        public TAErrorReportLine()
        {
        }

        /// <summary>
        /// Stores the current row and then increments the caller's counter, e.g. row 3 gives Row 3
        /// and leaves row at 4.
        /// </summary>
        public TAErrorReportLine(ref int row, int userId)
        {
            Row = row;
            UserId = userId;
            row++;
        }

        /// <summary>
        /// Advances both counters. ColorIndex takes i before its increment, e.g. row 3 and i 0 give
        /// Row 3 and ColorIndex 0, leaving row 4 and i 1.
        /// </summary>
        public TAErrorReportLine(ref int row, int column,
            string date, string start, string end,
            string total, string error, string daySaldo, string saldoOnDay, DateTime startDay, ref int i)
        {
            Row = row;
            Column = column;
            Date = date;
            Start = start;
            End = end;
            Total = total;
            Error = error;
            DaySaldo = daySaldo;
            SaldoOnDay = saldoOnDay;
            ColorIndex = i;
            StartDay = startDay;
            i++;
            row++;
        }

        [XmlAttribute]
        public int Row { get; set; }

        [XmlAttribute]
        public int Column { get; set; }

        [XmlAttribute]
        public int UserId { get; set; }

        [XmlAttribute]
        public string Date { get; set; }

        [XmlAttribute]
        public string Start { get; set; }

        [XmlAttribute]
        public string End { get; set; }

        [XmlAttribute]
        public string Total { get; set; }

        [XmlAttribute]
        public string Error { get; set; }

        [XmlAttribute]
        public string DaySaldo { get; set; }

        [XmlAttribute]
        public string SaldoOnDay { get; set; }

        [XmlAttribute]
        public int ColorIndex { get; set; }

        [XmlAttribute]
        public DateTime StartDay { get; set; }
    }
}
