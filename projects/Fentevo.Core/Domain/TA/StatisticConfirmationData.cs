/*
 * Holds one statistic confirmation for a user: which statistic, worktime and shift it concerns,
 * its date, summed time, reason and travel cost. It also records when it was ordered, its status,
 * and when, by whom and under which session type it was approved.
 */
using System;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Xml.Serialization;

namespace Fentevo.Domain.TA;

/// <summary>
/// Represents the statistic confirmation data for a user.
/// </summary>
[XmlRoot]
[DBTable]
public class StatisticConfirmationData
{
    [XmlAttribute]
    [PrimaryKey]
    public int Id { get; set; }
    [Property]
    [XmlAttribute]
    public int UserId { get; set; }
    [Property]
    [XmlAttribute]
    public int StatisticId { get; set; }
    [Property]
    [XmlAttribute]
    public int WorktimeId { get; set; }
    [Property]
    [XmlAttribute]
    public int ShiftId { get; set; }
    [Property]
    [XmlAttribute]
    public DateTime DateOfStatistic { get; set; }
    [Property]
    [XmlAttribute]
    public int SumTime { get; set; }
    [Property]
    [XmlAttribute]
    public string Reason { get; set; }
    /// <summary>
    /// TravelCost is a decimal, unlike the integer ids and SumTime.
    /// </summary>
    [Property]
    [XmlAttribute]
    public decimal TravelCost { get; set; }
    [Property]
    [XmlAttribute]
    public DateTime DateOfOrder { get; set; }
    [Property]
    [XmlAttribute]
    public StatisticConfirmationStatus Status { get; set; }
    [Property]
    [XmlAttribute]
    public DateTime DateOfApproval { get; set; }
    [Property]
    [XmlAttribute]
    public int ApprovedBy { get; set; }
    [Property]
    [XmlAttribute]
    public SessionTypes ApproverType { get; set; }
    /// <summary>
    /// UserName, ShiftName and ApprovedByName have no Property attribute, so they are serialized to
    /// XML but are not stored as table columns.
    /// </summary>
    [XmlAttribute]
    public string UserName { get; set; }
    [XmlAttribute]
    public string ShiftName { get; set; }
    [XmlAttribute]
    public string ApprovedByName { get; set; }
}
