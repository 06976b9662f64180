/*
 * Carries the input of presence-announce service calls across the service boundary as a data
 * contract. Dates, nullable dates and the action enum are kept as typed properties hidden from
 * serialization. Each is paired with a string property that the serializer reads and writes under
 * the typed property's wire name, converting in its getter and setter. The Filter fields hold
 * search criteria, alongside the fields that identify and describe a single announce.
 */
using Fentevo.Domain.TA;
using Fentevo.Rest.Services.AddonModules.TAUserStats;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
    [DataContract]
    public class AddonPresenceAnnounceRequest
    {
        /// <summary>
        /// FilterActions starts empty so that FilterActionJSON's getter can project it on an
        /// instance built in code.
        /// </summary>
        public AddonPresenceAnnounceRequest()
        {
            FilterActions = new List<AnnounceStatus>();
        }

        [DataMember]
        public int ForUserId { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public int PresenceAnnounceId { get; set; }

        [DataMember]
        public int ThirdAddresseeId { get; set; }

        [IgnoreDataMember]
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// The "s" pattern is yyyy-MM-ddTHH:mm:ss, so a time of 14:30:15.250 goes out as T14:30:15.
        /// Milliseconds and any Kind or offset marker are dropped. On input, DateTime.Parse uses
        /// the current culture and throws on null or unreadable text.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            get { return DateFrom.ToString("s"); }
            set { DateFrom = DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime DateTo { get; set; }

        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get { return DateTo.ToString("s"); }
            set { DateTo = DateTime.Parse(value); }
        }

        [DataMember]
        public int StatisticId { get; set; }

        [IgnoreDataMember]
        public AnnounceStatus Action { get; set; }

        /// <summary>
        /// The enum travels by member name. Enum.Parse is case-sensitive here and throws
        /// ArgumentException for an unknown name, yet it accepts a numeric string even when no
        /// member has that value.
        /// </summary>
        [DataMember(Name = "Action")]
        public string ActionJSON
        {
            get { return Action.ToString(); }
            set { Action = (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), value); }
        }

        [DataMember]
        public AddonAbsenceConfirmation Confirm { get; set; }

        [DataMember]
        public int? FilterId { get; set; }

        [DataMember]
        public string FilterUser { get; set; }

        [IgnoreDataMember]
        public DateTime? FilterDateRequested { get; set; }

        /// <summary>
        /// Unlike DateFromJSON, a null string maps to a null date and back, which keeps this filter
        /// optional. Non-null text is parsed as in DateFromJSON.
        /// </summary>
        [DataMember(Name = "FilterDateRequested")]
        public string FilterDateRequestedJSON
        {
            get { return FilterDateRequested?.ToString("s"); }
            set { FilterDateRequested = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime? FilterDateFrom { get; set; }

        [DataMember(Name = "FilterDateFrom")]
        public string FilterDateFromJSON
        {
            get { return FilterDateFrom?.ToString("s"); }
            set { FilterDateFrom = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime? FilterDateTo { get; set; }

        [DataMember(Name = "FilterDateTo")]
        public string FilterDateToJSON
        {
            get { return FilterDateTo?.ToString("s"); }
            set { FilterDateTo = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        [DataMember]
        public string FilterType { get; set; }

        [DataMember]
        public string FilterComment { get; set; }

        [DataMember]
        public string FilterNotes { get; set; }

        [IgnoreDataMember]
        public List<AnnounceStatus> FilterActions { get; set; }

        /// <summary>
        /// The wire name is the singular "FilterAction". Each entry is converted by enum name in
        /// both directions, so one unknown name makes the whole list fail to set.
        /// </summary>
        [DataMember(Name = "FilterAction")]
        public List<string> FilterActionJSON
        {
            get { return FilterActions.Select(a => a.ToString()).ToList(); }
            set { FilterActions = value.Select(a => (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), a)).ToList(); }
        }

        [DataMember]
        public string FilterPUser { get; set; }

        [DataMember]
        public string FilterRecipients { get; set; }
    }
}
