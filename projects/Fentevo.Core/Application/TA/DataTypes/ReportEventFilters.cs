/*
 * Carries the settings of an event report or export as XML rooted at eventreportfilters. Scalar
 * options such as the last event id, the maximum event count and the CSV layout are attributes,
 * while button codes, ignored button codes, button functions and place ids are repeated child
 * elements. ExportableEventIds is a single element holding one string, not a list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("eventreportfilters")]
    public class ReportEventFilters
    {
        /// <summary>
        /// All four lists start empty, so filters can be added without null checks, and an empty
        /// list writes no elements.
        /// </summary>
        public ReportEventFilters()
        {
            ButtonCode = new List<int>();
            IgnoreButtonCode = new List<int>();
            ButtonFunction = new List<string>();
            PlaceId = new List<int>();
        }
        [XmlAttribute("lasteventid")]
        public int LastEventId { get; set; }
        [XmlAttribute("structuretype")]
        public string StructureType { get; set; }
        [XmlAttribute]
        public string CsvLineDefinition { get; set; }
        [XmlAttribute("csvseparator")]
        public string CsvSeparator { get; set; }
        [XmlAttribute("filepath")]
        public string FilePath { get; set; }
        [XmlElement]
        public string ExportableEventIds { get; set; }
        [XmlAttribute("maxevents")]
        public int MaxEvents { get; set; }
        [XmlAttribute]
        public bool IncludeEventsWithoutLocation { get; set; }

        [XmlElement("buttoncode")]
        public List<int> ButtonCode { get; set; }
        [XmlElement("ignorebuttoncode")]
        public List<int> IgnoreButtonCode { get; set; }
        [XmlElement("buttonfunction")]
        public List<string> ButtonFunction { get; set; }
        [XmlElement("placeid")]
        public List<int> PlaceId { get; set; }
    }
}
