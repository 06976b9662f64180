using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.FentevoLib;

namespace Fentevo.Rest.Services.Apps.Hotel
{
  [DataContract]
    public class HotelReportRequest
    {
        /// <summary>
        /// Without DataMember, the data contract serializer neither reads nor writes DateFrom or
        /// DateTo, so both stay null.
        /// </summary>
        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        [DataMember]
        public bool ShowArrivingGuests { get; set; }
        [DataMember]
        public bool ShowCurrentGuests { get; set; }
        [DataMember]
        public bool ShowDepartingGuests { get; set; }
   
        [DataMember]
        public bool SaveReport { get; set; }
    }
}
