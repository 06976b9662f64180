/*
 * Request for one place's settings: a lunch_location_settings_request element with PlaceId as an
 * attribute.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot("lunch_location_settings_request")]
    public class LunchLocationSettingsRequest
    {
        public LunchLocationSettingsRequest()
        {}

        [XmlAttribute]
        public int PlaceId { get; set; }
    }
}
