/*
 * Data-contract reply of the hotel report, carrying rows to display along with a file name and a
 * url.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.Models;
using Fentevo.Application.Repositories.Hotel;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;


namespace Fentevo.Rest.Services.Apps.Hotel
{
  [DataContract]
    public class HotelReportResponse : ServiceResponseBase
    {
    public HotelReportResponse()
    {
      // The list starts empty, so a report with no rows is serialized as an empty list, not null.
      DisplayData = new List<ReportDisplayData>();
    }

    [DataMember]
    public List<ReportDisplayData> DisplayData { get; set; }

    [DataMember]
    public string Filename { get; set; }

    [DataMember]
    public string url { get; set; }
  }
}
