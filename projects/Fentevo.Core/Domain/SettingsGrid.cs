/*
 * A labelled group of setting parameters inside a tab, serialized as a grid with repeated param
 * elements. Both constructors start with an empty list, and the default one also uses an empty
 * label.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("grid")]
    public class SettingsGrid
    {
        public SettingsGrid() : this("")
        {}

        public SettingsGrid(string label)
        {
            SettingParams = new List<SettingParam>();
            Label = label;
        }
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlAttribute("desc")]
        public string Description { get; set; }
        [XmlElement("param")]
        public List<SettingParam> SettingParams { get; set; }
    }
}
