/*
 * Holds the settings list and administrator record that UpdateSettings saves; each setting element
 * becomes one list entry, and non-whitelisted keys are dropped there.
 */
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Description.JSON;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.TA.TAKit
{
    /// <summary>
    /// Request for TAKit settings
    /// </summary>
    [XmlRoot("ta_takit_settings_request")]
    public class TAKitSettingsRequest
    {
        [XmlElement("setting")]
        public List<Setting> Settings;

        [XmlElement("admin")]
        public Administrator Admin;
    }
}
