/*
 * A labelled tab of settings grids, serialized as a tab element with repeated grid elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("tab")]
    public class SettingsTab
    {
        /// <summary>
        /// Unlike SettingsGrid, this constructor leaves SettingGrids null, so a tab built this way
        /// has no list until one is set.
        /// </summary>
        public SettingsTab()
        {
        }
        public SettingsTab(string label)
        {
            SettingGrids = new List<SettingsGrid>();
            Label = label;
        }
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlAttribute("desc")]
        public string Description { get; set; }
        [XmlElement("grid")]
        public List<SettingsGrid> SettingGrids { get; set; }
    }
}
