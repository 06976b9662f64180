/*
 * Holds the search filters for attendance corrections, exchanged as a data contract. Each date
 * filter is a nullable DateTime that serialization ignores. It is paired with a string property
 * carrying the serialized name, so the wire holds text and code works with typed values. The
 * status filter follows the same pattern, with enum names on the wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Application.TA.DataTypes
{
    [DataContract]
    public class TaCorrectionFilters
    {
        /// <summary>
        /// Actions starts as an empty list, so ActionsJSON's getter does not fail on an object
        /// created with new.
        /// </summary>
        public TaCorrectionFilters()
        {
            Actions = new List<AnnounceStatus>();
        }

        /// <summary>
        /// A null Id means the id filter is not set.
        /// </summary>
        [DataMember]
        public int? Id { get; set; }
        [DataMember]
        public string User { get; set; }
        [IgnoreDataMember]
        public DateTime? StartDayFrom { get; set; }
        /// <summary>
        /// The getter writes the "s" sortable format (yyyy-MM-ddTHH:mm:ss). Fractional seconds and
        /// DateTimeKind are lost on the round trip, and null stays null.
        /// </summary>
        [DataMember(Name = "StartDayFrom")]
        public string StartDayFromJSON {
            get { return StartDayFrom?.ToString("s"); }
            // A null string clears the filter. Any other text goes through DateTime.Parse, which
            // uses the current culture and throws FormatException on unreadable input.
            set { StartDayFrom = value != null ? DateTime.Parse(value) : null as DateTime?; }
        }
        [IgnoreDataMember]
        public DateTime? StartDayTo { get; set; }
        [DataMember(Name = "StartDayTo")]
        public string StartDayToJSON
        {
            get { return StartDayTo?.ToString("s"); }
            // Same parsing rules as StartDayFromJSON: null clears the filter and bad text throws.
            set { StartDayTo = value != null ? DateTime.Parse(value) : null as DateTime?; }
        }

        [IgnoreDataMember]
        public List<AnnounceStatus> Actions { get; set; }
        /// <summary>
        /// On the wire the statuses appear as their enum names, for example a list of two statuses
        /// becomes two name strings.
        /// </summary>
        [DataMember(Name = "Actions")]
        public List<string> ActionsJSON
        {
            // Throws if Actions has been set to null.
            get { return Actions.Select(a => a.ToString()).ToList(); }
            // Enum.Parse here is case-sensitive and throws on an unknown name. A null list makes
            // Select throw, and the result is always a new list.
            set { Actions = value.Select(a => (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), a)).ToList(); }
        }

        [DataMember]
        public string RequestedUser { get; set; }
        /// <summary>
        /// The Requested and Processed date pairs follow the same hidden-DateTime and string-shadow
        /// pattern as StartDay.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? RequestedFrom { get; set; }
        [DataMember(Name = "RequestedFrom")]
        public string RequestedFromJSON
        {
            get { return RequestedFrom?.ToString("s"); }
            set { RequestedFrom = value != null ? DateTime.Parse(value) : null as DateTime?; }
        }
        [IgnoreDataMember]
        public DateTime? RequestedTo { get; set; }
        [DataMember(Name = "RequestedTo")]
        public string RequestedToJSON
        {
            get { return RequestedTo?.ToString("s"); }
            set { RequestedTo = value != null ? DateTime.Parse(value) : null as DateTime?; }
        }

        [DataMember]
        public string RequestedComment { get; set; }
        [DataMember]
        public string ProcessedUser { get; set; }
        [IgnoreDataMember]
        public DateTime? ProcessedFrom { get; set; }
        [DataMember(Name = "ProcessedFrom")]
        public string ProcessedFromJSON
        {
            get { return ProcessedFrom?.ToString("s"); }
            set { ProcessedFrom = value != null ? DateTime.Parse(value) : null as DateTime?; }
        }
        [IgnoreDataMember]
        public DateTime? ProcessedTo { get; set; }
        [DataMember(Name = "ProcessedTo")]
        public string ProcessedToJSON
        {
            get { return ProcessedTo?.ToString("s"); }
            set { ProcessedTo = value != null ? DateTime.Parse(value) : null as DateTime?; }
        }

        [DataMember]
        public string ProcessedComment { get; set; }

        /// <summary>
        /// Recipients is a single plain string, not a list.
        /// </summary>
        [DataMember]
        public string Recipients { get; set; }
    }
}
