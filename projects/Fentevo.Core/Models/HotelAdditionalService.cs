/*
 * Serializes an additional hotel service as one XML element, writing its type, object id and
 * optional name as attributes.
 */
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Models;

// Represents additional hotel service
[XmlRoot]
public class HotelAdditionalService
{
    [XmlAttribute]
    public HotelAdditionalServiceType Type { get; set; }

    [XmlAttribute]
    public int ObjectId { get; set; }

    [XmlAttribute]
    public string? Name { get; set; }
}
