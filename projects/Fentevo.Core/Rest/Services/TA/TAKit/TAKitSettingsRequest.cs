/*
 * Request body with the same shape as the TA kit response: repeated "setting" elements with no
 * wrapper, plus one "admin" element, both public fields.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.TA.TAKit
{
    using Fentevo.Domain;

    [XmlRootAttribute(ElementName = "ta_takit_settings_request")]
    public class TAKitSettingsRequest
    {
        public TAKitSettingsRequest()
        {
        }

        [XmlElement("setting")]
        public List<Setting> Settings;
        [XmlElement("admin")]
        public Administrator Admin;
    }
}
