/*
 * Describes one field of an XML settings form by keyword and type, with a label, default text,
 * numeric and length limits and optional select items; unlike the stored domain types it has no
 * table mapping. The parameterless constructor is there for XmlSerializer, and the other fills the
 * common fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    [XmlRoot("param")]
    public class SettingParam
    {
        [XmlAttribute("type")]
        public SettingParamTypes Type { get; set; }
        [XmlAttribute("keyword")]
        public string Keyword { get; set; }
        [XmlAttribute("label")]
        public string Label { get; set; }
        [XmlAttribute("defaultvalue")]
        public string DefaultValue { get; set; }
        [XmlAttribute("description")]
        public string Description { get; set; }
        [XmlAttribute("minimum")]
        public int Minimum { get; set; }
        [XmlAttribute("maximum")]
        public int Maximum { get; set; }
        [XmlAttribute("maxchar")]
        public int MaxChar { get; set; }
        [XmlAttribute("hidden")]
        public bool Hidden { get; set; }
        [XmlElement("item")]
        public List<SettingParamSelectValue> SelectItems { get; set; }
        [XmlElement("admin")]
        public Administrator admin { get; set; }

        public SettingParam() { }

        /// <summary>
        /// Limits that are left out default to 0.
        /// </summary>
        public SettingParam(SettingParamTypes type, string keyword, string label, string value, string description = "", int minimum = 0, int maximum = 0, int maxchar = 0)
        {
            Type = type;
            Keyword = keyword;
            Label = label;
            // A null value becomes an empty default, so DefaultValue is never null after this
            // constructor; SelectItems and admin stay null.
            DefaultValue = value ?? "";
            Description = description;
            Minimum = minimum;
            Maximum = maximum;
            MaxChar = maxchar;
        }
    }
}
