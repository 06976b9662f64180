/*
 * Wraps a list of SQLReport items so XmlSerializer writes them as repeated SQLReport elements
 * under a SQLReports root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("SQLReports")]
  public class SQLReportsWrapper
  {
    [XmlElement("SQLReport")]
    public List<SQLReport> listSQLReports { get; set; }

    public SQLReportsWrapper()
    {
      listSQLReports = new List<SQLReport>();
    }
  }
}
