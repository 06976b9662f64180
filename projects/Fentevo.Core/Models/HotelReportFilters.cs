using System.Runtime.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Models;

// Filter object for hotel report
[DataContract]
public class HotelReportFilters
{
    // Hotel report type
    [DataMember]
    public HotelReportType ReportType { get; set; }

    // Datetime object for filtering the report in range
    [DataMember]
    public DateTime? DateFrom { get; set; }
    [DataMember]
    public DateTime? DateTo { get; set; }

    // Show or don't show arriving guests into hotel
    [DataMember]
    public bool ShowArrivingGuests { get; set; }

    // Show or don't show hotel guests
    [DataMember]
    public bool ShowCurrentGuests { get; set; }

    // Show or don't show departing guests
    [DataMember]
    public bool ShowDepartingGuests { get; set; }

    /// <summary>
    /// Like the three flags above, false is the default when the member is absent.
    /// </summary>
    [DataMember]
    public bool ShowRoomStatusSummary { get; set; }

    [DataMember]
    public bool IsHotelKitReport { get; set; }
}
