using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// The ShiftScheduleUser class.
/// </summary>
[XmlRoot("shiftscheduleuser")]
[DataContract]
[DBTable]
public class ShiftScheduleUser
{
    [DataMember]
    [PrimaryKey]
    public int Id { get; set; }

    /// <summary>
    /// Rows are found by ShiftScheduleId, UserId and IntervalId, each with its own index.
    /// </summary>
    [DataMember]
    [Property(Index = "IX_SSU_ShiftScheduleId")] // Reference to an object from the ShiftSchedule class, not stored in this class.
    public int ShiftScheduleId { get; set; }

    [DataMember]
    [Property(Index = "IX_ShiftScheduleUsers_UserId")]
    public int UserId { get; set; }

    [DataMember]
    [Property(Index = "IX_SSU_IntervalId")]
    public int IntervalId { get; set; }
}
