/*
 * Holds filter criteria for correction requests in a data-contract form where dates and statuses
 * travel as strings. Each DateTime? property and the status list are marked as ignored, and each
 * is paired with a string property that carries the serialized name. Reading the string formats
 * the typed value, and setting it parses back into the typed property, so code works with the
 * typed members while serialization sees only the strings.
 */
using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [DataContract]
    public class TaCorrectionFilters
    {
        public TaCorrectionFilters() { Actions = new List<AnnounceStatus>(); } 
        [DataMember]
        public int? Id { get; set; }
        
        [DataMember]
        public string User { get; set; }
        [IgnoreDataMember]
        public DateTime? StartDayFrom { get; set; }
        /// <summary>
        /// The "s" format writes yyyy-MM-ddTHH:mm:ss with no time zone or fraction, so milliseconds
        /// and Kind are lost on a round trip. Null gives null in both directions, and a string that
        /// DateTime.Parse cannot read throws FormatException.
        /// </summary>
        [DataMember(Name = "StartDayFrom")]
        public string StartDayFromJSON {  get => StartDayFrom?.ToString("s"); set => StartDayFrom = value == null ? null : DateTime.Parse(value); }
        [IgnoreDataMember]
        public DateTime? StartDayTo { get; set; }
        [DataMember(Name = "StartDayTo")]
        public string StartDayToJSON { get => StartDayTo?.ToString("s"); set => StartDayTo = value == null ? null : DateTime.Parse(value); }
        [IgnoreDataMember]
        public List<AnnounceStatus> Actions { get; set; }
        /// <summary>
        /// Statuses travel by enum name. Enum.Parse here is case-sensitive, throws
        /// ArgumentException for a name that is not in AnnounceStatus, and also accepts a numeric
        /// string as a value.
        /// </summary>
        [DataMember(Name = "Actions")]
        public List<string> ActionsJSON { get => Actions.Select(a=>a.ToString()).ToList();
            set => Actions = value.Select(a=>(AnnounceStatus)Enum.Parse(typeof(AnnounceStatus),a)).ToList(); 
        }

        #region Requested Info        

        [DataMember]
        public string RequestedUser { get; set; }
        [IgnoreDataMember]
        public DateTime? RequestedFrom { get; set; }
        [DataMember(Name = "RequestedFrom")]
        public string RequestedFromJSON { get => RequestedFrom?.ToString("s"); set => RequestedFrom = value == null ? null : DateTime.Parse(value); }
        [IgnoreDataMember]
        public DateTime? RequestedTo { get; set; }
        [DataMember(Name = "RequestedTo")]
        public string RequestedToJSON { get => RequestedTo?.ToString("s"); set => RequestedTo = value == null ? null : DateTime.Parse(value); }
        [DataMember]
        public string RequestedComment { get; set; }
        #endregion
        #region Processed Info
        [DataMember]
        public string ProcessedUser { get; set; }
        [IgnoreDataMember]
        public DateTime? ProcessedFrom { get; set; }
        [DataMember(Name = "ProcessedFrom")]
        public string ProcessedFromJSON { get => ProcessedFrom?.ToString("s"); set => ProcessedFrom = value == null ? null : DateTime.Parse(value); }
        [IgnoreDataMember]
        public DateTime? ProcessedTo { get; set; }
        [DataMember(Name = "ProcessedTo")]
        public string ProcessedToJSON { get => ProcessedTo?.ToString("s"); set => ProcessedTo = value == null ? null : DateTime.Parse(value); }
        [DataMember]
        public string ProcessedComment { get; set; }
        #endregion

        [DataMember]
        public string Recipients { get; set; }

        
    }

}
