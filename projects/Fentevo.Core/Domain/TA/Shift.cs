using System.Xml.Serialization;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// Class setting caracteristics of work shift
/// </summary>
[XmlRoot("shifts")]
[DataContract]
[DBTable]
public class Shift
{
    [DataMember]
    [PrimaryKey]
    public int Id { get; set; }

    [DataMember]
    [Property]
    public string Name { get; set; }

    [DataMember]
    [Property]
    public string Description { get; set; }

    [DataMember]
    [Property]
    public int Position { get; set; }

    [DataMember]
    [Property]
    public ShiftTypes ShiftType { get; set; }

    [DataMember]
    [Property]
    public bool SendMail { get; set; }

    /// <summary>
    /// Only shifts with this flag take part in time-and-attendance calculations.
    /// </summary>
    [DataMember]
    [Property]
    public bool UseForTACalculations { get; set; }
    /// <summary>
    /// A value of 0 means the shift is shared rather than individualised for one user.
    /// </summary>
    [DataMember]
    [Property]
    public int ForUserId { get; set; }  // if the shift is individualised - ForUser contains ID of the user
}
