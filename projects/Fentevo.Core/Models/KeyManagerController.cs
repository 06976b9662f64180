/*
 * Key manager controller serialized to XML, with id, position, name and connection state as
 * attributes, placeid as a child element, and one keymanagerreader element per reader.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("keymanagercontroller")]
public class KeyManagerController
{
    [XmlAttribute]
    public int ControllerId;

    [XmlAttribute("controllerposition")]
    public int ControllerPosition;

    [XmlAttribute("controllername")]
    public string ControllerName;

    [XmlAttribute("connected")]
    public bool Connected;

    [XmlElement("keymanagerreader")]
    public List<KeyManagerReader> Readers;

    [XmlElement("placeid")]
    public int PlaceId;

    public KeyManagerController()
    {
        this.ControllerId = 0;
        this.ControllerPosition = 0;
        this.ControllerName = string.Empty;
        this.Connected = false;
        this.Readers = new List<KeyManagerReader>();
    }

    /// <summary>
    /// Pre-populates maxReaders readers numbered from 1; the default of 10 gives reader numbers 1
    /// to 10, and zero or a negative count gives an empty list. A call with no arguments binds to
    /// the parameterless constructor instead, so only an explicit count reaches this one.
    /// </summary>
    public KeyManagerController(int maxReaders = 10)
    {
        this.ControllerId = 0;
        this.ControllerPosition = 0;
        this.ControllerName = string.Empty;
        this.Connected = false;

        this.Readers = new List<KeyManagerReader>();
        for (int i = 1; i <= maxReaders; i++)
        {
            this.Readers.Add(new KeyManagerReader(i));
        }
    }
}
