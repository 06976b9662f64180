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
        /// DateFrom and DateTo carry no DataMember; the data contract serializer reads and writes
        /// them as text through DateFromJSON and DateToJSON.
        /// </summary>
        public DateTime? DateFrom { get; set; }

        /// <summary>
        /// DateFrom on the WCF layer's (020) JSON wire: "DateFrom" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string DateFromJSON
        {
            get => DateFrom?.ToString("s");
            set => DateFrom = value == null ? (DateTime?)null : DateTime.Parse(value);
        }

        public DateTime? DateTo { get; set; }

        /// <summary>
        /// DateTo on the WCF layer's (020) JSON wire: "DateTo" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "DateTo")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string DateToJSON
        {
            get => DateTo?.ToString("s");
            set => DateTo = value == null ? (DateTime?)null : DateTime.Parse(value);
        }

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
