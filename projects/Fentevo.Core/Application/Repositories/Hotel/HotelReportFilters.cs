using System;
using System.Runtime.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories.Hotel
{
    /// <summary>
    /// DateTime fields are carried as strings so their wire format is fixed by the code, not the
    /// serializer.
    /// </summary>
    [DataContract]
    public class HotelReportFilters
    {
        [DataMember]
        public HotelReportType ReportType { get; set; }

        /// <summary>
        /// Excluded from the contract; DateFromJSON carries it under the name DateFrom.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? DateFrom { get; set; }
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            // Format s is sortable ISO style without offset, e.g. 2024-03-05T14:30:00; null stays
            // null.
            get { return DateFrom?.ToString("s"); }
            // Null stays null; Parse throws on malformed text, so a sent DateFrom must be null or a valid date.
            set { DateFrom = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime? DateTo { get; set; }
        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get { return DateTo?.ToString("s"); }
            // Same as DateFrom: null stays null, an unparsable DateTo throws during deserialization.
            set { DateTo = value == null ? (DateTime?)null : DateTime.Parse(value); }
        }

        [DataMember]
        public bool ShowArrivingGuests { get; set; }
        [DataMember]
        public bool ShowCurrentGuests { get; set; }
        [DataMember]
        public bool ShowDepartingGuests { get; set; }
        [DataMember]
        public bool ShowRoomStatusSummary { get; set; }
        [DataMember]
        public bool IsHotelKitReport { get; set; }
    }
}
