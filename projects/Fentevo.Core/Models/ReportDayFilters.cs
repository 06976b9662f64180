/*
 * Each weekday, holidays and rest days have their own bool attribute, and the two Excluding flags
 * sit beside ShowHolidays and ShowRestDays. No constructor sets any of them, so all default to
 * false.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

// Filter object for filtering displayed day types
[XmlRoot]
public class ReportDayFilters
{
    [XmlAttribute]
    public bool ShowMondays { get; set; }
    [XmlAttribute]
    public bool ShowTuesdays { get; set; }
    [XmlAttribute]
    public bool ShowWednesdays { get; set; }
    [XmlAttribute]
    public bool ShowThursdays { get; set; }
    [XmlAttribute]
    public bool ShowFridays { get; set; }
    [XmlAttribute]
    public bool ShowSaturdays { get; set; }
    [XmlAttribute]
    public bool ShowSundays { get; set; }
    [XmlAttribute]
    public bool ShowHolidays { get; set; }
    [XmlAttribute]
    public bool HolidaysExculding { get; set; }
    [XmlAttribute]
    public bool ShowRestDays { get; set; }
    [XmlAttribute]
    public bool RestDayExcluding { get; set; }
}
