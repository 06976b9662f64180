/*
 * Describes one additional hotel service by its type, object id and name, each written as an XML
 * attribute rather than a child element.
 */
using Fentevo.FentevoLib.Definitions;
using System.Xml.Serialization;

namespace Fentevo.Application.Repositories.Hotel
{
  [XmlRoot]
  public class HotelAdditionalService
  {
    [XmlAttribute]
    public HotelAdditionalServiceType Type { get; set; }

    [XmlAttribute]
    public int ObjectId { get; set; }

    [XmlAttribute]
    public string Name { get; set; }
  }
}
