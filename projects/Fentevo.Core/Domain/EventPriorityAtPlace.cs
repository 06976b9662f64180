/*
 * Holds the per-place setting for one event type: its priority, whether a comment is required,
 * instructions and a status. The status enum gives two names to each of the values 0 and 2.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
    public enum PriorityAtPlaceStatus
    {
        /// <summary>
        /// The event is kept but waits for a confirmation (HardwareEvent.RequireConfirmation).
        /// </summary>
        Contingent = 3,
        Active = 0,
        Deleted = 1,
        Inactive = 2,
        /// <summary>
        /// Enabled and Disabled are aliases, so they equal Active and Inactive when stored or
        /// compared.
        /// </summary>
        Enabled = Active,
        Disabled = Inactive
    }

    [DataContract]
    [DBTable]
    public class EventPriorityAtPlace : FentevoObject
    {
        [DataMember]
        [Property]
        public int PlaceId { get; set; }

        [DataMember]
        [Property]
        public int EventTypeId { get; set; }

        [DataMember]
        [Property]
        public int Priority { get; set; }

        [DataMember]
        [Property]
        public bool RequiresComment { get; set; }

        [DataMember]
        [Property]
        public string EventInstructions { get; set; }

        [DataMember]
        [Property]
        public PriorityAtPlaceStatus Status { get; set; }
    }
}
