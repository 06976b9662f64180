/*
 * XML envelope for SmartControlTimetable records: a SmartControlTimetable root with one
 * smartControlTimetable element per item and no surrounding list element. The list starts empty.
 */
using Fentevo.Domain.Shared;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SmartControlTimetable")]
    public class SmartControlTimetableWrapper
    {
        public SmartControlTimetableWrapper()
        {
            listSmartControlTimetable = new List<SmartControlTimetable>();
        }

        [XmlElement("smartControlTimetable")]
        public List<SmartControlTimetable> listSmartControlTimetable { get; set; }
    }
}
