/*
 * Holds one row of a time-attendance error report for XML output. Both filling constructors take
 * the caller's row counter by reference and advance it. A loop that creates lines therefore gets
 * consecutive Row values without tracking them itself.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Application.Reports.TA
{
    [XmlRoot]
    public class TAErrorReportLine
    {
        public TAErrorReportLine() { }
        /// <summary>
        /// Header line for a user: stores the current row and then bumps the caller's counter, so
        /// with row 4 this line gets Row 4 and the next line starts at 5.
        /// </summary>
        public TAErrorReportLine(ref int row, int userId)
        {
            this.Row = row;
            this.UserId = userId;
            row++;
        }
        /// <summary>
        /// Stores row and i into Row and ColorIndex and then increments both caller variables; with
        /// row 10 and i 0 the line gets Row 10 and ColorIndex 0, and the caller continues with 11
        /// and 1.
        /// </summary>
        public TAErrorReportLine(ref int row, int column, string date, string start, string end, string total, string error, string daySaldo, string saldoOnDay, DateTime startDay, ref int i)
        {
            this.Row = row;
            this.Column = column;
            this.Date = date;
            this.Start = start;
            this.End = end;
            this.Total = total;
            this.Error = error;
            this.DaySaldo = daySaldo;
            this.SaldoOnDay = saldoOnDay;
            this.ColorIndex = i;
            this.StartDay = startDay;
            i++;
            row++;
        }

        [XmlAttribute]
        public int Row { get;set; }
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
