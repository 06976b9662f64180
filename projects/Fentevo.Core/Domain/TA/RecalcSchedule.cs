/*
 * Persisted record pairing a user id with a day to recalculate, plus a RecalculateAt timestamp
 * that the two-argument constructor leaves unset.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// Represents a scheduled recalculation for a user.
/// </summary>
[XmlRoot("recalcschedule")]
[DBTable]
public class RecalcSchedule : FentevoObject
{
    public RecalcSchedule() { }
    public RecalcSchedule(int userId, DateTime recalculateDate)
    {
        UserId = userId;
        // Only the date part is kept, so calls for different times on one day give equal
        // RecalculateDate values.
        RecalculateDate = recalculateDate.Date;
    }

    [Property]
    public int UserId { get; set; }

    [Property]
    public DateTime RecalculateDate { get; set; }
    [Property]
    public DateTime RecalculateAt { get; set; }
}
