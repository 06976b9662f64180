using System.Runtime.Serialization;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Places
{
    /// <summary>
    /// Request message for Fentevo.LCD, for getting event priority for place and
    /// setting new event priority for place.
    /// </summary>
    [XmlRoot]
    public class EventPrioritiesAtPlaceRequest
    {
        /// <summary>
        /// Gets or sets id of event priority on place.
        /// </summary>
        [XmlElement]
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets place id.
        /// </summary>
        [XmlElement]
        [DataMember]
        public int PlaceId { get; set; }

        /// <summary>
        /// Gets or sets new event priority for place.
        /// </summary>
        [XmlElement]
        [DataMember]
        public EventPriorityAtPlace NewEventPriorityAtPlace { get; set; }
    }
}
