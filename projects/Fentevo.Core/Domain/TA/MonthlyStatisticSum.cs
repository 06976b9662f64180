using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain.TA;

/// <summary>
/// Represents the aggregated monthly sum of a specific statistic for a specific user and installation year.
/// </summary>
[XmlRoot]
[DBTable]
public class MonthlyStatisticSum : FentevoObject
{
    /// <summary>
    /// Lookups by user use this index.
    /// </summary>
    [XmlAttribute]
    [Property(Index = "IX_MonthStatSums_UserId")]
    public int UserId { get; set; }

    [XmlAttribute]
    [Property] // Reference to an object from the FentevoObject.Statistic class, not stored in this class.
    public int StatId { get; set; }

    [XmlAttribute]
    [Property] // The year of the installation.
    public int Year { get; set; }

    [XmlAttribute]
    [Property] // The month of the installation.
    public int Month { get; set; }

    [XmlAttribute]
    [Property] // The sum of the statistic from worktime
    public int Count { get; set; } = 0;

    [XmlAttribute]
    [Property] // The sum of the statistic from previus period
    public int FromPrevius { get; set; } = 0;

    [XmlAttribute]
    [Property] // The sum of the statistic from other timetable 
    public int FromHours { get; set; } = 0;

    [XmlAttribute]
    [Property] // The sum of the statistic from saldo hand
    public int HandFromSaldo { get; set; } = 0;

    [XmlAttribute]
    [Property] // The sum of the statistic Sum
    public int MonthSum { get; set; } = 0;

    /// <summary>
    /// The flag marks that a hand value exists, so check it before reading HandFromPrevious, where
    /// 0 alone cannot tell.
    /// </summary>
    [XmlAttribute]
    [Property] // 1 if this statistic has value in hand
    public bool IsHandFromPrevious { get; set; } = false;

    [XmlAttribute]
    [Property] // The sum of the statistic value in hand
    public int HandFromPrevious { get; set; } = 0;

    /// <summary>
    /// Each read looks the statistic up by StatId; an unknown id gives an empty string, never null.
    /// </summary>
    public string Name => FentevoObjectCollection<Statistic>.GetOneByPropertyIfSet("Id", StatId)?.Name ?? "";

    /// <summary>
    /// Same lookup as Name, done again on every read, so cache the value when reading it in a loop.
    /// </summary>
    public string Description => FentevoObjectCollection<Statistic>.GetOneByPropertyIfSet("Id", StatId)?.Description ?? "";
    /// <summary>
    /// The constructor initializes a new instance of the <see cref="MonthlyStatisticSum"/> class.
    /// </summary>
    public MonthlyStatisticSum() { }
}
