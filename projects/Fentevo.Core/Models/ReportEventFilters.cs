/*
 * Event report filter and export options, serialized as eventreportfilters. Scalar options such as
 * last event id, CSV settings, file path and event limit are attributes, and ExportableEventIds is
 * a single text element. The four lists become repeated child elements.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("eventreportfilters")]
public class ReportEventFilters
{
    /// <summary>
    /// Only the lists are allocated here; string options such as StructureType, CsvSeparator and
    /// FilePath stay null and are omitted from the XML until set.
    /// </summary>
    public ReportEventFilters()
    {
        this.ButtonCode = new List<int>();
        this.IgnoreButtonCode = new List<int>();
        this.ButtonFunction = new List<string>();
        this.PlaceId = new List<int>();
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
