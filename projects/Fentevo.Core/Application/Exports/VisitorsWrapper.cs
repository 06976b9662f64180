/*
 * Wraps Visitor items as repeated lowercase visitor elements under a Visitors root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Visitors")]
  public class VisitorsWrapper
  {
    [XmlElement("visitor")]
    public List<Visitor> listVisitors { get; set; }

    public VisitorsWrapper()
    {
      listVisitors = new List<Visitor>();
    }
  }
}
