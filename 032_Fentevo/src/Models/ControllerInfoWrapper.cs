using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("ControllerInfo")]
public class ControllerInfoWrapper
{
    /// <summary>
    /// Each controller is written as a repeated ControllerInfo element directly inside this one,
    /// with no wrapping list element.
    /// </summary>
    [XmlElement("ControllerInfo")]
    public List<ControllerInfo> ListControllerInfo { get; set; }

    /// <summary>
    /// XmlSerializer cannot serialize a dictionary type, so serializing this class fails while this
    /// property keeps its XmlElement mapping; exclude it or map it to a list before the type is
    /// serialized.
    /// </summary>
    [XmlElement("ControllerInputInfo")]
    public SortedDictionary<int, InputOutputInfo> ListInputOutputInfo { get; set; }

    public ControllerInfoWrapper()
    {
        // Both collections start empty, never null, so callers can add without a null check.
        this.ListControllerInfo = new List<ControllerInfo>();
        this.ListInputOutputInfo = new SortedDictionary<int, InputOutputInfo>();
    }
}
