/*
 * XML envelope for SQLReport records: an SQLReports root with flat SQLReport children, one per
 * item. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SQLReports")]
    public class SQLReportsWrapper
    {
        public SQLReportsWrapper()
        {
            listSQLReports = new List<SQLReport>();
        }

        [XmlElement("SQLReport")]
        public List<SQLReport> listSQLReports { get; set; }
    }
}
