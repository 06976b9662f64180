/*
 * XML envelope for RegionHoliday records. Because the list has no element attribute, items nest as
 * RegionHoliday elements inside a listRegionHolidays element under the RegionHolidays root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("RegionHolidays")]
    public class RegionHolidaysWrapper
    {
        public RegionHolidaysWrapper()
        {
            listRegionHolidays = new List<RegionHoliday>();
        }

        public List<RegionHoliday> listRegionHolidays { get; set; }
    }
}
