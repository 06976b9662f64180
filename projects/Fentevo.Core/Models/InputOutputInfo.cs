/*
 * Describes one controller input or output point, copying its controller's name, address and type
 * alongside control id, names, macro text and location. It nests other InputOutputInfo items in
 * two ways. One is a SortedDictionary keyed by Key, serialized through InputOutputReferenceItems
 * as repeated InputOutputReference elements; the other is the plain list ListControlReference,
 * serialized directly. The constructor sets all nine strings to empty and allocates both
 * collections, so a new item has no null strings or collections.
 */
using System.Xml.Serialization;
using PelmeRia;

namespace Fentevo.Models;

[XmlRoot("InputOutputInfo")]
public class InputOutputInfo
{
    public int Key {  get; set; }
    public string MacroIdHex { get; set; }
    public string ControllerName { get; set; }
    public string ControllerAddress { get; set; }
    public string ControllerType { get; set; }
    public int ControlId { get; set; }
    public string ControlName { get; set; }
    public string ShortControlName { get; set; }
    public MacroClassTypes InputOutputType { get; set; }
    public string Macro { get; set; }
    public string MacroType { get; set; }
    public string Location { get; set; }
    public bool IsDisabled { get; set; }

    [XmlIgnore]
    public SortedDictionary<int, InputOutputInfo> ListInputOutputReference { get; set; }

    /// <summary>
    /// XML form of ListInputOutputReference; entries are keyed again by their Key when read.
    /// </summary>
    [XmlElement("InputOutputReference")]
    public InputOutputInfo[] InputOutputReferenceItems
    {
        // Writes the references in ascending Key order.
        get => new List<InputOutputInfo>(this.ListInputOutputReference.Values).ToArray();
        set
        {
            // Each XML read starts a fresh map, so a null array leaves it empty and a repeated Key
            // keeps only its last item.
            this.ListInputOutputReference = new SortedDictionary<int, InputOutputInfo>();
            if (value != null)
            {
                foreach (var item in value)
                {
                    this.ListInputOutputReference[item.Key] = item;
                }
            }
        }
    }
    public List<InputOutputInfo> ListControlReference { get; set; }

    public InputOutputInfo()
    {
        this.ListInputOutputReference = new SortedDictionary<int, InputOutputInfo>();
        this.ListControlReference = new List<InputOutputInfo>();
        this.MacroIdHex = string.Empty;
        this.ControllerName = string.Empty;
        this.ControllerAddress = string.Empty;
        this.ControllerType = string.Empty;
        this.ControlName = string.Empty;
        this.ShortControlName = string.Empty;
        this.Macro = string.Empty;
        this.MacroType = string.Empty;
        this.Location = string.Empty;
        this.IsDisabled = false;
    }
}
