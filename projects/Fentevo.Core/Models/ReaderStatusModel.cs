/*
 * Status of one controller reader: ids, reader number and optional place name are XML attributes,
 * followed by zero or more DoorStateModel child elements whose list the constructor allocates.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot]
public class ReaderStatusModel
{
    public ReaderStatusModel()
    {
        DoorState = new List<DoorStateModel>();
    }

    [XmlAttribute]
    public int ControllerId { get; set; }

    [XmlAttribute]
    public int ReaderId { get; set; }

    [XmlAttribute]
    public int ReaderNumber { get; set; }

    [XmlAttribute]
    public string? PlaceName { get; set; }

    [XmlElement]
    public List<DoorStateModel> DoorState { get; set; }
}
