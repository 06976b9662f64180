/*
 * XML envelope for the domain TimeZone records: a TimeZones root with one timezone element per
 * item. The list starts empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("TimeZones")]
    public class TimeZonesWrapper
    {
        public TimeZonesWrapper()
        {
            listTimeZones = new List<Fentevo.Domain.TimeZone>();
        }

        [XmlElement("timezone")]
        public List<Fentevo.Domain.TimeZone> listTimeZones { get; set; }
    }
}
