/*
 * XML envelope for Visitor records: a Visitors root with one visitor element per item. The list
 * starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Visitors")]
    public class VisitorsWrapper
    {
        public VisitorsWrapper()
        {
            listVisitors = new List<Visitor>();
        }

        [XmlElement("visitor")]
        public List<Visitor> listVisitors { get; set; }
    }
}
