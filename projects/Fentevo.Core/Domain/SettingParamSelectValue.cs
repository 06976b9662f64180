/*
 * One label and value choice for a select-type setting, written as an item element with both as
 * attributes; the empty constructor is there for XmlSerializer.
 */
using System.Xml.Serialization;


namespace Fentevo.Domain
{
    [XmlRoot("item")]
    public class SettingParamSelectValue
    {
        public SettingParamSelectValue() { }
        public SettingParamSelectValue(string label, string value)
        {
            Label = label; Value = value;
        }
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
