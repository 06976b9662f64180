/*
 * XML envelope for Setting records: a Settings root with one setting element per item. The list
 * starts empty rather than null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("Settings")]
    public class SettingsWrapper
    {
        public SettingsWrapper()
        {
            listSettings = new List<Setting>();
        }

        [XmlElement("setting")]
        public List<Setting> listSettings { get; set; }
    }
}
