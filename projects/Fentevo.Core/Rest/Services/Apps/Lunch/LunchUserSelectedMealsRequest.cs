using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Data contract request; only members marked DataMember travel over the wire.
    /// </summary>
    [DataContract]
    public class LunchUserSelectedMealsRequest
    {
        public LunchUserSelectedMealsRequest()
        {
        }

        [DataMember]
        public List<int> UserIds { get; set; }
        [DataMember]
        public int PlaceId { get; set; }
        [DataMember]
        public int IntervalId { get; set; }
        /// <summary>
        /// DateFrom and DateTo carry no DataMember; a data contract serializer reads and writes them
        /// as text through DateFromJSON and DateToJSON.
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// DateFrom on the WCF layer's (020) JSON wire: "DateFrom" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string DateFromJSON
        {
            get => DateFrom.ToString("s");
            set => DateFrom = DateTime.Parse(value);
        }
        public DateTime DateTo { get; set; }

        /// <summary>
        /// DateTo on the WCF layer's (020) JSON wire: "DateTo" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "DateTo")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string DateToJSON
        {
            get => DateTo.ToString("s");
            set => DateTo = DateTime.Parse(value);
        }
        [DataMember]
        public int VisitorId { get; set; }
    }
}
