using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// The ShiftSchedule class.
/// </summary>
[XmlRoot]
[DataContract]
[DBTable]
public class ShiftSchedule
{
    [XmlAttribute]
    [DataMember]
    [PrimaryKey]
    public int Id { get; set; }

    [XmlAttribute]
    [DataMember]
    [Property(Index = "IX_ShiftSchedules_ShiftId")] // Reference to an object from the FentevoObject.Shift class, not stored in this class.
    public int ShiftId { get; set; }

    /// <summary>
    /// The day has no DataMember attribute, so it is left out of data-contract serialization while
    /// still stored and in XML.
    /// </summary>
    [XmlAttribute]
    [Property(Index = "IX_ShiftSchedules_ScheduleDay")]
    public DateTime ScheduleDay { get; set; }

    [XmlAttribute]
    [DataMember]
    [Property(Index = "IX_ShiftSchedules_TimetableId")] // Reference to an object from the FentevoObject.Timetable class, not stored in this class.
    public int TimetableId { get; set; }

    /// <summary>
    /// WorkObligation is neither stored nor written to XML; it is only carried through
    /// data-contract serialization.
    /// </summary>
    [XmlIgnoreIgnore]
    [DataMember]
    public int WorkObligation { get; set; }
}
