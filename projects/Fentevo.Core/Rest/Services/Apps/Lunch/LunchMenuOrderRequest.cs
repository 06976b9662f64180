using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Serves both XmlSerializer and data contract serialization, so each member's attributes
    /// decide which format carries it.
    /// </summary>
    [XmlRoot]
    [DataContract]
    public class LunchMenuOrderRequest
    {
        [XmlAttribute]
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// Date, DateFrom and DateTo are XML attributes and carry no DataMember. Date is dropped under
        /// data contract serialization; DateFrom and DateTo travel there as text (DateFromJSON, DateToJSON).
        /// </summary>
        [XmlAttribute]
        public DateTime Date { get; set; }

        [XmlAttribute]
        [DataMember]
        public int MenuId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int IntervalId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int ScheduleId { get; set; }

        [XmlAttribute]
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

        [XmlAttribute]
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

        /// <summary>
        /// OperationType, ChangeType, LunchMenuTypeId and LunchMenuPosition carry DataMember but no
        /// XML attribute, so XmlSerializer writes them as child elements instead.
        /// </summary>
        [DataMember]
        public int OperationType { get; set; }

        [DataMember]
        public LunchOrderChangeType ChangeType { get; set; }

        [DataMember]
        public int LunchMenuTypeId { get; set; }
        [DataMember]
        public int LunchMenuPosition { get; set; }

        [XmlElement]
        [DataMember]
        public List<int> UserIds {get; set;}

        [XmlAttribute]
        [DataMember]
        public bool ChangeAllIntervals { get; set; }

    }
}
