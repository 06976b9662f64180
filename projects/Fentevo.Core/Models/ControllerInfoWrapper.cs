/*
 * Groups a list of ControllerInfo entries with one shared InputOutputInfo map keyed by Key, under
 * an XML root named ControllerInfo. The map is ignored by XmlSerializer and is written as repeated
 * ControllerInputInfo elements through an array property.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("ControllerInfo")]
public class ControllerInfoWrapper
{
    [XmlElement("ControllerInfo")]
    public List<ControllerInfo> ListControllerInfo { get; set; }

    [XmlIgnore]
    public SortedDictionary<int, InputOutputInfo> ListInputOutputInfo { get; set; }

    /// <summary>
    /// XML form of ListInputOutputInfo; entries are keyed again by their Key when read.
    /// </summary>
    [XmlElement("ControllerInputInfo")]
    public InputOutputInfo[] ListInputOutputInfoItems
    {
        get => new List<InputOutputInfo>(this.ListInputOutputInfo.Values).ToArray();
        set
        {
            // Each read replaces the map rather than merging into it; null gives an empty map, and
            // a repeated Key keeps the last item.
            this.ListInputOutputInfo = new SortedDictionary<int, InputOutputInfo>();
            foreach (var item in value ?? new InputOutputInfo[0])
                this.ListInputOutputInfo[item.Key] = item;
        }
    }

    public ControllerInfoWrapper()
    {
        this.ListControllerInfo = new List<ControllerInfo>();
        this.ListInputOutputInfo = new SortedDictionary<int, InputOutputInfo>();
    }
}
