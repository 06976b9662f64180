/*
 * Describes one controller for XML serialization: identity strings, per-colour input and output
 * counts, and two SortedDictionary maps of InputOutputInfo keyed by integer. XmlSerializer cannot
 * write dictionaries, so both maps are marked XmlIgnore and exposed instead as array properties.
 * On write these arrays list the values in ascending key order, and on read they rebuild the maps
 * through ToSortedDictionary.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

public class ControllerInfo
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string Type { get; set; }
    public int NumRedInputs { get; set; }
    public int NumBlueInputs { get; set; }
    public int NumTemperatureInputs { get; set; }
    public int NumRedOutputs { get; set; }
    public int NumBlueOutputs { get; set; }
    public int NumTemperatureOutputs { get; set; }

    [XmlIgnore]
    public SortedDictionary<int, InputOutputInfo> ListInputInfo { get; set; }
    [XmlIgnore]
    public SortedDictionary<int, InputOutputInfo> ListOutputInfo { get; set; }

    /// <summary>
    /// XML forms of the two dictionaries; entries are keyed again by their Key when read.
    /// </summary>
    [XmlElement("ListInputInfo")]
    public InputOutputInfo[] ListInputInfoItems
    {
        // Values come out sorted by key, so the XML lists input entries in ascending Key order.
        get => new List<InputOutputInfo>(this.ListInputInfo.Values).ToArray();
        set => this.ListInputInfo = ToSortedDictionary(value);
    }

    [XmlElement("ListOutputInfo")]
    public InputOutputInfo[] ListOutputInfoItems
    {
        get => new List<InputOutputInfo>(this.ListOutputInfo.Values).ToArray();
        set => this.ListOutputInfo = ToSortedDictionary(value);
    }

    private static SortedDictionary<int, InputOutputInfo> ToSortedDictionary(InputOutputInfo[] items)
    {
        var result = new SortedDictionary<int, InputOutputInfo>();
        // A null array yields an empty map, and a repeated Key keeps the last item; for example,
        // keys 3, 1, 3 give two entries, with the second 3 winning.
        foreach (var item in items ?? new InputOutputInfo[0])
            result[item.Key] = item;
        return result;
    }

    public ControllerInfo()
    {
        this.ListInputInfo = new SortedDictionary<int, InputOutputInfo>();
        this.ListOutputInfo = new SortedDictionary<int, InputOutputInfo>();
        this.Name = string.Empty;
        this.Address = string.Empty;
        this.Type = string.Empty;
    }
}
