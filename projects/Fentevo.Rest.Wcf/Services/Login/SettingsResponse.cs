/*
 * Serializes a settings reply under a settings_response root, defaulting to a zero status with the
 * message "Success" until callers overwrite them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Login
{
    [XmlRoot("settings_response")]
    public class SettingsResponse : ServiceResponseBase, IServiceResponse
    {
        public SettingsResponse()
        {
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// Each tab is written as its own tab element directly under the root, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("tab")]
        public List<SettingsTab> SettingsTabs { get; set; }
    }
}
