using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// Class StatisticsGroup
/// </summary>
[XmlRoot]
[DBTable]
public class StatisticsGroup : FentevoObject
{
    /// <summary>
    /// Name
    /// </summary>
    [Property]
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    [Property]
    [XmlAttribute]
    public string Description { get; set; }
}
