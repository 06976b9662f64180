namespace Fentevo.Rest.Services.Places
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Response message for Fentevo.LCD, for getting event priority for place.
    /// </summary>
    [XmlRoot]
    public class EventPrioritiesAtPlaceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventPrioritiesAtPlaceResponse"/> class.
        /// </summary>
        public EventPrioritiesAtPlaceResponse()
        {
            // Starts as success, so a handler only has to overwrite Status and Message when it
            // fails; a response returned untouched reports 0.
            Status = 0;
            // Clients may compare this text, so keep it in step with the other responses that set
            // the same value.
            Message = "Success";
        }

        /// <summary>
        /// Gets or sets event id.
        /// </summary>
        [XmlElement]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets place id.
        /// </summary>
        [XmlElement]
        public int PlaceId { get; set; }

        /// <summary>
        /// Gets or sets the list of the  events priority at place.
        /// </summary>
        [XmlElement]
        public List<EventPriorityAtPlace> EventPriorityList { get; set; }
    }
}
